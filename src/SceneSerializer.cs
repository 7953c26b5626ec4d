using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using UnityEngine;

public class SceneSerializer : MonoBehaviour
{
	private const bool SHOW_DEBUG_LOG = false;
	
    private bool IsApplicationQuitting;
	
	#region Serialization

    /**
     * Generic method that takes a list of objects, see if someone (with SimpleAttribute) is 
     * in there and save this in the dictionary.
     * The list is ultimately saved into the output array
     * 
     * @param list the list of objects we want to search and save data from
     * @param gametype a string to represent the type of objects gathered, used for debugging
     * @param outData the array we want to output the search from. Needs to be initialized in advance with the right number of elements
     */
    private static void Serialize<T>(List<T> list, string gametype, ref string[] outData)
    {
        if (list.Count != 0)
        {
            string currentType = string.Empty;
			
			int i = 0;
			if (!ConfigSwitcher.LevelDesign.IsLevelEditor)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder(1600);
	            foreach (T o in list)
	            {
	                // One builder is reused for every object, so it is emptied before each object
	                // is written.
	                sb.Remove(0, sb.Length);

		            Type t = o.GetType();
					currentType = t.ToString();
						
					// Append ClassType to output array
					sb.Append("ClassType=");
					sb.Append(currentType);
					sb.Append(":::");
						
					// Get all public, private fields and append attributes to output
					FieldInfo[] fieldInfo = t.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
					foreach (FieldInfo info in fieldInfo)
					{
			            Attribute[] attributes = Attribute.GetCustomAttributes(info);
			            // An entry is written for every marker attribute the member carries, so
			            // tagging one member with two markers gives two entries under the same
			            // name.
			            foreach (Attribute attribute in attributes)
			            {
			                ComplexAttribute ca = attribute as ComplexAttribute;
			                
			                if (ca != null)
			                {
			                    sb.Append(info.Name);
			                    sb.Append("=");
			                    // A null value is written as the literal "null", which Deserialize
			                    // skips, so the member keeps whatever value it has at load time.
			                    if (null != info.GetValue(o))
			                    {
			                        sb.Append(ca.Serialize(info.GetValue(o)));
			                        sb.Append(":::");
			                    }
			                    else
			                    {
			                        sb.Append("null:::");
			                    }
			                    continue;
			                }
			                
			                SingleReferenceAttribute sra = attribute as SingleReferenceAttribute;
			                
			                if (sra != null)
			                {
			                    sb.Append(info.Name);
			                    sb.Append("=");
			                    if (null != info.GetValue(o))
			                    {
			                        sb.Append(sra.Serialize(info.GetValue(o)));
			                        sb.Append(":::");
			                    }
			                    else
			                    {
			                        sb.Append("null:::");
			                    }
			                    continue;
			                }
			
			                Vector2Attribute vt2 = attribute as Vector2Attribute;

			                if (vt2 != null)
			                {
			                    sb.Append(info.Name);
			                    sb.Append("=");
			                    sb.Append(Vector2Attribute.Serialize((Vector2)info.GetValue(o)));
			                    sb.Append(":::");
			                    continue;
			                }

			                Vector3Attribute vt3 = attribute as Vector3Attribute;
			                if (vt3 != null)
			                {
			                    sb.Append(info.Name);
			                    sb.Append("=");
			                    sb.Append(Vector3Attribute.Serialize((Vector3)info.GetValue(o)));
			                    sb.Append(":::");
			                    continue;
			                }
			
			                SimpleAttribute simple = attribute as SimpleAttribute;
			                
			                if (simple != null)
			                {
			                    sb.Append(info.Name);
			                    sb.Append("=");
			                    // The value goes in through its ToString. A value that contains
			                    // "=" or ":::" would break the format when it is read back.
			                    sb.Append(info.GetValue(o));
			                    sb.Append(":::");
			                    continue;
			                }
			            }
					}
					
					PropertyInfo[] propertieInfo = t.GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
					
					foreach (PropertyInfo info in propertieInfo)
					{
			            Attribute[] attributes = Attribute.GetCustomAttributes(info);
			            foreach (Attribute attribute in attributes)
			            {
			                ComplexAttribute ca = attribute as ComplexAttribute;
							
			                if (ca != null)
			                {
			                    sb.Append(info.Name);
			                    sb.Append("=");
			                    if (null != info.GetValue(o, null))
			                    {
			                        sb.Append(ca.Serialize(info.GetValue(o, null)));
			                        sb.Append(":::");
			                    }
			                    else
			                    {
			                        sb.Append("null:::");
			                    }
			                    continue;
			                }
							
			                Vector2Attribute vt2 = attribute as Vector2Attribute;

			                if (vt2 != null)
			                {
			                    sb.Append(info.Name);
			                    sb.Append("=");
			                    sb.Append(Vector2Attribute.Serialize((Vector2)info.GetValue(o, null)));
			                    sb.Append(":::");
			                    continue;
			                }

			                Vector3Attribute vt3 = attribute as Vector3Attribute;
			                if (vt3 != null)
			                {
			                    sb.Append(info.Name);
			                    sb.Append("=");
			                    sb.Append(Vector3Attribute.Serialize((Vector3)info.GetValue(o, null)));
			                    sb.Append(":::");
			                    continue;
			                }
							
			                SingleReferenceAttribute sra = attribute as SingleReferenceAttribute;
							
			                if (sra != null)
			                {
			                    sb.Append(info.Name);
			                    sb.Append("=");
			                    if (null != info.GetValue(o, null))
			                    {
			                        sb.Append(sra.Serialize(info.GetValue(o, null)));
			                        sb.Append(":::");
			                    }
			                    else
			                    {
			                        sb.Append("null:::");
			                    }
			                    continue;
			                }
							
			                SimpleAttribute simple = attribute as SimpleAttribute;
							
			                if (simple != null)
			                {
			                    sb.Append(info.Name);
			                    sb.Append("=");
			                    sb.Append(info.GetValue(o, null));
			                    sb.Append(":::");
			                    continue;
			                }
			            }
					}
			        // Only objects that were actually written advance i, so outData lines up with
			        // the order of the list.
			        outData[i] = sb.ToString();
			        i++;
				}
	        }
        }
    }
	
	// Deserialization goes through each defined data (each written line in save file)
    public static void Deserialize(string[] fields, object obj)
    {
        Hashtable data = new Hashtable();
		
        // Add each data to the hashtable in order to successfully save/load
        foreach (string field in fields)
        {
            string [] data_fields = field.Split(new char[] {'='});
			if (data_fields.Length > 1 && data_fields[1] != "null")
			{
            	// Hashtable.Add throws on a duplicate key, so a member written twice makes the
            	// whole load fail.
            	data.Add(data_fields[0], data_fields[1]);
			}
        }
		
		Type t = obj.GetType();
		// A type mismatch is only logged. The load goes on and fills any members whose names
		// happen to match.
		if (t.ToString() != data["ClassType"] as string)
		{
			Debug.LogError("Trying to deserialize class of type " + data["ClassType"] + " into class of type" + t.ToString() + ", could cause instability");
		}

		// Deserialize fields
		FieldInfo[] fieldInfo = t.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
		foreach (FieldInfo info in fieldInfo)
		{
            Attribute[] attributes = Attribute.GetCustomAttributes(info);
            foreach (Attribute attribute in attributes)
            {
                ComplexAttribute ca = attribute as ComplexAttribute;
                
                // We want to deserialize our complex type
                if (ca != null)
                {
                    // Check if it is in the saved data
                    if (data.Contains(info.Name))
                    {
                        // The complex member must already exist on the object, because its load
                        // method is called on that current instance.
                        object o = info.GetValue(obj);
                        ca.Deserialize(ref o, data[info.Name] as string);
                    }
                    continue;
                }
                
                SingleReferenceAttribute sra = attribute as SingleReferenceAttribute;
                
                // We want to deserialize our reference type
                if (sra != null)
                {
                    // Check if it is in the saved data
                    if (data.Contains(info.Name))
                    {
                        object o = sra.Deserialize(data[info.Name] as string, info.FieldType);
                        // get the field and set the return value to this object
                        info.SetValue(obj, o);
                    }
                    continue;
                }

                Vector2Attribute vt2 = attribute as Vector2Attribute;

                // We want to deserialize a vector2
                if (vt2 != null)
                {
                    if (data.Contains(info.Name))
                    {
                        Vector2 newValue = Vector2Attribute.Deserialize(data[info.Name] as string);
                        // get the field and set the return value to this object
                        info.SetValue(obj, newValue);
                        // The continue sits inside the Contains check. When the key is missing,
                        // the code falls through to the later attribute checks for this same
                        // attribute, and those all fail.
                        continue;
                    }
                }
                
                Vector3Attribute vt3 = attribute as Vector3Attribute;
                
                // We want to deserialize a vector3
                if (vt3 != null)
                {
                    if (data.Contains(info.Name))
                    {
                        Vector3 newValue = Vector3Attribute.Deserialize(data[info.Name] as string);
                        // get the field and set the return value to this object
                        info.SetValue(obj, newValue);
                        continue;
                    }
                }
                
                SimpleAttribute simple = attribute as SimpleAttribute;
                //-------------------------------------
                // ADDING A NEW BASIC TYPE?
                // Add a TypeConverter first in TypeConverter.cs used in the next if
                // -------------------------------------
                
                // We want to deserialize our SimpleType
                if (simple != null)
                {
                    // Check if it is in the saved data
                    if (data.Contains(info.Name))
                    {
                        // The target type comes from the current value, or from the declared
                        // field type when the field is null at load time.
                        object current = info.GetValue(obj);
                        object o = TypeConverter.ConvertType(data[info.Name], current != null ? current.GetType() : info.FieldType);
                        // get the field and set the return value to this object
                        info.SetValue(obj, o);
                    }
                    continue;
                }
            }
		}

		// Deserialize properties
		PropertyInfo[] propertiesInfo = t.GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
		foreach (PropertyInfo info in propertiesInfo)
		{
            Attribute[] attributes = Attribute.GetCustomAttributes(info);
            foreach (Attribute attribute in attributes)
            {
                ComplexAttribute ca = attribute as ComplexAttribute;
                
                // We want to deserialize our complex type
                if (ca != null)
                {
                    // Check if it is in the saved data
                    if (data.Contains(info.Name))
                    {
                        object o = info.GetValue(obj, null);
                        ca.Deserialize(ref o, data[info.Name] as string);
                    }
                    continue;
                }
                
                Vector2Attribute vt2 = attribute as Vector2Attribute;

                // We want to deserialize a vector2
                if (vt2 != null)
                {
                    if (data.Contains(info.Name))
                    {
                        Vector2 newValue = Vector2Attribute.Deserialize(data[info.Name] as string);
                        // get the field and set the return value to this object
                        info.SetValue(obj, newValue, null);
                        continue;
                    }
                }
                
                Vector3Attribute vt3 = attribute as Vector3Attribute;
                
                // We want to deserialize a vector3
                if (vt3 != null)
                {
                    if (data.Contains(info.Name))
                    {
                        Vector3 newValue = Vector3Attribute.Deserialize(data[info.Name] as string);
                        // get the field and set the return value to this object
                        info.SetValue(obj, newValue, null);
                        continue;
                    }
                }
                
                // We want to deserialize our reference type
                SingleReferenceAttribute sra = attribute as SingleReferenceAttribute;

                if (sra != null)
                {
                    // Check if it is in the saved data
                    if (data.Contains(info.Name))
                    {
                        object o = sra.Deserialize(data[info.Name] as string, info.PropertyType);
                        // get the field and set the return value to this object
                        info.SetValue(obj, o, null);
                    }
                    continue;
                }
                
                SimpleAttribute simple = attribute as SimpleAttribute;

                // We want to deserialize our SimpleType
                if (simple != null)
                {
                    // Check if it is in the saved data
                    if (data.Contains(info.Name))
                    {
                        // The target type comes from the current value, or from the declared
                        // property type when the property is null at load time.
                        object current = info.GetValue(obj, null);
                        object o = TypeConverter.ConvertType(data[info.Name], current != null ? current.GetType() : info.PropertyType);
                        // get the field and set the return value to this object
                        info.SetValue(obj, o, null);
                    }
                    continue;
                }
            }
		}
	}
	
	#endregion
	
	#region Save
	
	private static void SaveLevelID()
	{
		ParamsObject paramsOjb = LoadLevelHelper.GetOrCreateParamObject();
		
        // Save the current level to load
		SaveGameGlobals.Instance.CurrentProfile.GameStateLevelToLoad = paramsOjb.mLevelToLoad;
	}
	
	private static void SaveResources()
	{
		//Save global resources
        SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateCurrentTime = ResourceManager.Instance().GetElapedTime();
        SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateGold = ResourceManager.Instance().GetGold();
        SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateStone = ResourceManager.Instance().GetStone();
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAvailableWorkers = ResourceManager.Instance().GetAvailableBuilders();
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateTotalWorkers = ResourceManager.Instance().GetBuilders();
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAvailablePriests = ResourceManager.Instance().GetAvailablePriests();
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateTotalPriests = ResourceManager.Instance().GetPriests();
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateJoy = ResourceManager.Instance().GetJoy();
	}
		
	private static void SaveBuildings()
	{
		List<Building> actives = new List<Building>();
		
		foreach(Building building in BuildingManager.Instance().GetBuildings())
		{
			building.PrepareSerialization();
			actives.Add(building);
		}
		
		// Number of buildings that are going to be saved
        // The count is set to the number of buildings, and to zero for an empty city.
        SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateBuildingCount = actives.Count;
        // PrepareSerialization runs on every building before any of them is written, so derived
        // values are current when they are read.
        Serialize<Building>(actives, "Building", ref SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateBuildings);
	}
	
	private static void SaveCharacters()
	{
        List<Character> actives = CharacterManager.Instance().GetCharacters();
        
        // Number of characters who are going to be saved
        // The count is set to the number of characters, and to zero for an empty list.
        SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateCharacterCount = actives.Count;
        
       	foreach(Character character in actives)
        {
            character.PrepareSerialization();
        }
        // The list is fetched from the manager a second time. It has to match actives, or the
        // count and the written entries disagree.
        Serialize<Character>(CharacterManager.Instance().GetCharacters(), "Character", ref SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateCharacters);
	}
	
    // Method gathering all buildings, characters and storing them as string in an output array
    private void OnApplicationQuit()
    {
		if (!ConfigSwitcher.LevelDesign.IsLevelEditor) 
		{
	       	Save();
		}
		
		// Shall be called after saving otherwise information to save may be destroyed 
		IsApplicationQuitting = true;
    }

    private static void Save()
    {	
        // The game is frozen while saving and restored to the configured scale afterwards. An
        // exception in between leaves it paused.
        Time.timeScale = 0;
        // Show Game that data are being saved
        SaveGameGlobals.Instance.CurrentProfile.GameSaved = "Started";
        SaveGameGlobals.Instance.CurrentProfile.Save();
		
        if (!ConfigSwitcher.IsSerializationDisabled)
        {
            SaveResources();
            SaveCharacters();
            SaveBuildings();
            ScenarioManager.Serialize();
            CharacterManager.Serialize();
            ResourceManager.Instance().SaveTimerRunning();
        }
		
		// The level ID is saved even when serialization is disabled.
		SaveLevelID();
       
        SaveGameGlobals.Instance.CurrentProfile.GameSaved = "Completed";
		SaveGameGlobals.Instance.CurrentProfile.GameSavedEpisode = ProgressManager.CurrentProgress.episode.Name;
			
        //Save Tween variables
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.Save(); 
		SaveGameGlobals.Instance.CurrentProfile.Save();
        Time.timeScale = ConfigSwitcher.TimeScale;
    }
	
    public void SaveGame()
    {
		// The flag is set before saving, so a later OnDisable does not mark the save as "None".
		IsApplicationQuitting = true;
		
		Save();
    }
	
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public void OnApplicationPause(bool pause)
    {
    }

	/// <summary>
	/// If the component is disabled without a quit or a save, the profile is marked as having no
	/// valid save. After a quit or a save, only the gold-unlock flag is cleared.
	/// </summary>
	void OnDisable()
	{
		if(!ConfigSwitcher.LevelDesign.IsLevelEditor)
		{
			if(!IsApplicationQuitting)
			{
		        SaveGameGlobals.Instance.CurrentProfile.GameSaved = "None";
		        SaveGameGlobals.Instance.CurrentProfile.Save();
			}
			else if(SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.LastLevelGoldJustUnlocked)
			{
				SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.LastLevelGoldJustUnlocked = false;
				SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Save();
			}
		}
	}
	
	public static SceneSerializer GetInstance()
	{
		// The lookup is by GameObject name, so the object must be named exactly "SceneSerializer".
		// It returns null when that object is absent.
		GameObject serializer = GameObject.Find("SceneSerializer");
		
		if(serializer == null)
		{
			return null;
		}
		else
		{
			return serializer.GetComponent<SceneSerializer>();
		}
	}
	
	#endregion
}
