/*
 * Builds level content from parsed element tables. Each table is a Hashtable keyed by upper-case
 * field names, with a TYPE entry that picks what to create. Every table goes either to the in-game
 * path, which creates objects and registers them with their managers, or to the editor path, which
 * also hands each result to the scene's LevelDesigner. ResetFactory must run before a level loads,
 * because it zeroes the waypoint counter and creates the DecorElements list. Connections look
 * waypoints up by ID, so a WAYPOINT entry must come before any CONNECTION that names it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class LevelElementFactory 
{   
    static Dictionary<string, int> dk;
    static Dictionary<string, int> dl;
    /// <summary>
    /// One static decor sprite gathered in game instead of being instantiated: sprite info plus
    /// integer position and draw layer.
    /// </summary>
    public struct DecorElement
    {
        public SpriteInfo spriteInfo;
        public int x;
        public int y;
        public int layer;
    };

    /// <summary>
    /// Counts waypoints created since the last ResetFactory; it names each waypoint object and
    /// tells CreateWaypoint whether the container must be created.
    /// </summary>
    static public int waypoint_count = 0;
    public static List<DecorElement> DecorElements { get; set; }

    public static void ResetFactory()
    {
        waypoint_count = 0;
        DecorElements = new List<DecorElement>();
    }
		
	/// <summary>
	/// Picks the path for each element from the level-editor flag, which is fixed at startup.
	/// </summary>
	public static void CreateLevelElement(Hashtable elementData)
	{
		if(ConfigSwitcher.LevelDesign.IsLevelEditor)
        {
       		CreateLevelElementLevelEditor(elementData);
        }
        else
        {
            CreateLevelElementInGame(elementData);
        }
    }

    public static void CreateLevelElementInGame(Hashtable elementData)
    {
        // The TYPE value must be a string; an unknown type is logged and skipped.
        switch ((string)elementData["TYPE"])
        {
		    case ("STARTINGRESOURCES"):
		            // Convert.ToInt32 turns a missing key's null into 0, so absent resource fields
		            // start at zero.
		            ResourceManager.Instance().SetInitialResources(Convert.ToInt32(elementData["GOLD"]),
		                                                           Convert.ToInt32(elementData["STONES"]),
		                                                           Convert.ToInt32(elementData["JOY"]), 
		                                                           Convert.ToInt32(elementData["PRIESTS"]), 
		                                                           Convert.ToInt32(elementData["BUILDERS"]),
		                                                           Convert.ToInt32(elementData["LEVELTIMEINSECOND"]),
		                                                           Convert.ToInt32(elementData["TIMERSOUNDTHRESHOLD"]));
		            break;

			case ("BACKGROUND"):
					CreateBackground(elementData);
	                break;
		
			case ("BUILDING"):
				if(ConfigSwitcher.IsSerializationDisabled)
				{
					CreateBuilding(elementData);
				}
				else
				{
					// When a saved game is being continued, the level file's buildings are not
					// created here.
					if(LoadLevelHelper.GetOrCreateParamObject().mContinueGame == false)
					{
						CreateBuilding(elementData);
					}
				}
			    break;
		
			case ("DECORS"):
			    CreateDecorsElement(elementData);
			    break;
		
			case ("DECORS_ANIM"):
			    CreateDecorsAnimElement(elementData);
			    break;
					
			case ("WAYPOINT"):
			    CreateWaypoint(elementData);
			    break;
			
			case ("CONNECTION"):
			    CreateConnection(elementData);
			    break;
		
			case ("OBJECTIVE"):
				CreateObjective(elementData);
				break;
		
			default:
				Debug.Log("Unknown Element : " + elementData["TYPE"]);
				break;
        }
	}

	public static void CreateLevelElementLevelEditor(Hashtable elementData)
	{
		
        // Looked up by name once per element; the scene must contain an object named LevelDesigner
        // that carries this component.
        LevelDesigner levelDesigner = GameObject.Find("LevelDesigner").GetComponent<LevelDesigner>();
        switch ((string)elementData["TYPE"])
        {
		    case ("STARTINGRESOURCES"):
	            // Applies the resources to the running game and records the same seven values in
	            // the designer.
	            ResourceManager.Instance().SetInitialResources(Convert.ToInt32(elementData["GOLD"]),
	                                                           Convert.ToInt32(elementData["STONES"]),
	                                                           Convert.ToInt32(elementData["JOY"]),
	                                                           Convert.ToInt32(elementData["PRIESTS"]),
	                                                           Convert.ToInt32(elementData["BUILDERS"]),
	                                                           Convert.ToInt32(elementData["LEVELTIMEINSECOND"]),
	                                                           Convert.ToInt32(elementData["TIMERSOUNDTHRESHOLD"]));
	            levelDesigner.StoreStartingResoucesInfo(Convert.ToInt32(elementData["GOLD"]),
	                                                    Convert.ToInt32(elementData["STONES"]),
	                                                    Convert.ToInt32(elementData["JOY"]),
	                                                    Convert.ToInt32(elementData["PRIESTS"]),
	                                                    Convert.ToInt32(elementData["BUILDERS"]),
	                                                    Convert.ToInt32(elementData["LEVELTIMEINSECOND"]),
	                                                    Convert.ToInt32(elementData["TIMERSOUNDTHRESHOLD"]));
	            break;
		
			case("BACKGROUND"):
			    levelDesigner.StoreBackgroundInfo(CreateBackground(elementData));
			    break;

			case("BUILDING"):
					// Unlike the in-game path, buildings are always created here, with no check
					// for a continued game.
					levelDesigner.StoreBuildingInfo(CreateBuilding(elementData));
					break;

			case ("DECORS"):
            	levelDesigner.StoreDecoInfo(CreateDecorsElement(elementData));
			    break;

		    case ("DECORS_ANIM"):
            	levelDesigner.StoreDecoAnimInfo(CreateDecorsAnimElement(elementData));
			    break;
					
			case ("WAYPOINT"):
			    levelDesigner.StoreWayPoints(CreateWaypoint(elementData));
			    break;

			case ("CONNECTION"):
				RouteEngine.Connection connection = CreateConnection(elementData);
				
				// CreateConnection returns null for a duplicate, so only a real connection reaches
				// the designer.
				if (connection != null)
				{
				    levelDesigner.StoreConnections(connection);
				}
				
				break;

			case ("OBJECTIVE"):
				levelDesigner.StoreObjective(CreateObjective(elementData));
				break;

			default:
				Debug.Log("Unknown Element : " + elementData["TYPE"]);
				break;
		}

	}
    
    /// <summary>
    /// Integer division gives how often the texture repeats across 1024 units: a 256-wide texture
    /// yields 4, and a 300-wide one yields 3 since the remainder is dropped.
    /// </summary>
    private static Vector2 GetTextureScale(Texture tex) {
        return new Vector2()
        {
            x = 1024/tex.width,
            y = 1024/tex.height
        };
    }
		
	/// <summary>
	/// Reuses the scene's existing BackgroundLevel object rather than instantiating one. It loads
	/// the ground, mask and road textures from folders named by the element's fields and sets the
	/// object's position from POSX, POSY and POSZ.
	/// </summary>
	public static GameObject CreateBackground(Hashtable element)
	{
		GameObject bgGameObject;

		bgGameObject = GameObject.Find ("BackgroundLevel");

        string roadPath = "Backgrounds/Road/" + element["ROAD"];
        string maskPath = "Backgrounds/Mask/" + element["MASK"];
        string groundPath = "Backgrounds/Ground/" + element["GROUND"];

        Texture road = AssetLoader.Load<Texture>(roadPath);
        Texture mask = AssetLoader.Load<Texture>(maskPath);
        Texture ground = AssetLoader.Load<Texture>(groundPath);
		
        // Each missing asset is reported separately, so the log shows which one is absent.
        if(bgGameObject == null)
        {
            Debug.Log(" background IsNull");
        }
        if(road == null)
        {
            Debug.Log(" Road IsNull");
        }
        if(mask == null)
        {
            Debug.Log(" Mask IsNull");
        }
        if(ground == null)
        {
            Debug.Log(" Ground IsNull");
        }

        Vector2 groundScale = GetTextureScale(ground);
        // The mask is stretched once over the whole surface, while ground and road repeat
        // according to their size.
        Vector2 maskScale = new Vector2 (1, 1);
        Vector2 roadScale = GetTextureScale(road);
        //WARNING: multiple instance of a material, destroy manually
        bgGameObject.renderer.material.SetTexture("_MainTex", ground);
        bgGameObject.renderer.material.SetTexture("_BlendTex", mask);
        bgGameObject.renderer.material.SetTexture("_TileTex", road);
        bgGameObject.renderer.material.SetTextureScale("_MainTex", groundScale);
        bgGameObject.renderer.material.SetTextureScale("_BlendTex", maskScale);
        bgGameObject.renderer.material.SetTextureScale("_TileTex", roadScale);
		
		// Water is optional: it is applied only when both WATER and WATERMASK are present and
		// non-empty, otherwise no water texture is set here.
		if (element.ContainsKey ("WATER") && element.ContainsKey("WATERMASK") && ((string)element ["WATER"]).Length > 0 && ((string)element["WATERMASK"]).Length > 0)
		{
			string waterPath = "Backgrounds/Water/" + element["WATER"];
			string waterMaskPath = "Backgrounds/WaterMask/" + element["WATERMASK"];

			Texture water = AssetLoader.Load<Texture>(waterPath);
			Texture waterMask = AssetLoader.Load<Texture>(waterMaskPath);
            if(water == null)
            {
                Debug.Log(" Water IsNull");
            }
            if(waterMask == null)
            {
                Debug.Log(" WaterMask IsNull");
            }
			Vector2 waterMaskScale = new Vector2 (1, 1);
			Vector2 waterScale = GetTextureScale(water);
			
			bgGameObject.renderer.material.SetTexture ("_WaterBlendTex", waterMask);
			bgGameObject.renderer.material.SetTexture ("_WaterTex", water);
			bgGameObject.renderer.material.SetTextureScale ("_WaterBlendTex", waterMaskScale);
			bgGameObject.renderer.material.SetTextureScale ("_WaterTex", waterScale);
		}
		
		// Parsed with the invariant culture, so a value such as 1.5 reads the same whatever the
		// device locale.
		bgGameObject.transform.position = new Vector3((float)Convert.ToDouble(element["POSX"],		CultureInfo.InvariantCulture),
												      (float)Convert.ToDouble(element["POSY"],		CultureInfo.InvariantCulture),
												      (float)Convert.ToDouble(element["POSZ"],		CultureInfo.InvariantCulture));
		return bgGameObject;
	}

	/// <summary>
	/// Unlike the Hashtable overload, this instantiates a fresh copy of a background prefab.
	/// </summary>
	public static GameObject CreateBackground(string prefab, Vector3 pos)
	{
        GameObject bg =  UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("Backgrounds/" + prefab)) as GameObject;
		bg.transform.position = pos;
		return bg;
	}
	
	/// <summary>
	/// Positions are turned into strings so that both overloads go through the same Hashtable
	/// parsing.
	/// </summary>
	public static Building CreateBuilding(string type, int posX, int posY)
	{
		Hashtable BuildingInfo = new Hashtable();
		BuildingInfo["BUILDINGTYPE"] = type;
		BuildingInfo["POSX"] = posX.ToString();
		BuildingInfo["POSY"] = posY.ToString();
		return CreateBuilding(BuildingInfo);
	}
	
	public static Building CreateBuilding(Hashtable element)
	{
		// POSX and POSY must be whole numbers here; Convert.ToInt32 on a string such as 3.5 throws
		// a FormatException.
		return Building.CreateBuilding((string)element["BUILDINGTYPE"],
										Convert.ToInt32(element["POSX"] ),
									  	Convert.ToInt32(element["POSY"] ));
	}

	public static Sprite CreateDecorsElement(Hashtable element)
	{
	    // In the editor each decor becomes a live sprite; in game only its data is kept and null
	    // is returned.
	    if(ConfigSwitcher.LevelDesign.IsLevelEditor)
	    {
			Sprite sprite = SpriteSet.InstanciateSprite((string)element["SPRITE"]);

	        Vector2 coordinates = new Vector2()
	            {
	        		x = (int)Convert.ToDouble(element["POSX"], CultureInfo.InvariantCulture),
				    y = (int)Convert.ToDouble(element["POSY"], CultureInfo.InvariantCulture)
	            };
	
	        sprite.SetDrawLayer(Convert.ToInt32(element["LAYER"]));
	        sprite.SetPosition(coordinates);
	
	        return sprite;
	    }
	    
        // In-game decor is recorded in DecorElements instead of instantiated, so the list must
        // already exist from ResetFactory. POSX, POSY and LAYER must be strings holding whole
        // numbers, since they are cast and then read with int.Parse.
        DecorElement e;
        e.spriteInfo = SpriteSet.GetSpriteInfo((string)element["SPRITE"]);
        e.x = int.Parse((string)element["POSX"], CultureInfo.InvariantCulture);
        e.y = int.Parse((string)element["POSY"], CultureInfo.InvariantCulture);
        e.layer = int.Parse((string)element["LAYER"]);
        DecorElements.Add(e);
	    return null;
	}
		
	public static DecorAnim CreateDecorsAnimElement(Hashtable element)
	{
		// Each element gets its own GameObject named DecorAnim, with a DecorAnim component fed by
		// the filled-in info.
		GameObject gameObject = new GameObject("DecorAnim");
		DecorAnim da = gameObject.AddComponent<DecorAnim>();
		DecorAnimInfo info = new DecorAnimInfo();
		
		info.spriteName = (string)element["SPRITE"];
		info.animName = (string)element["ANIM"];
		info.actionSoundName = (string)element["ACTIONSOUND"];
		info.loopSoundName = (string)element["LOOPSOUND"];
		info.randomSoundName = (string)element["RANDOMSOUND"];
		// Missing frequency keys become 0 through Convert.ToInt32.
		info.randomSoundMinFrequency = Convert.ToInt32(element["RANDOMSOUNDMINFREQUENCY"]);
		info.randomSoundMaxFrequency = Convert.ToInt32(element["RANDOMSOUNDMAXFREQUENCY"]);
		info.position = new Vector2()
		    {
				x = (int)Convert.ToDouble(element["POSX"], CultureInfo.InvariantCulture), 
                y = (int)Convert.ToDouble(element["POSY"], CultureInfo.InvariantCulture)
                
		    };
		info.destination = new Vector2()
            {
				x = (int)Convert.ToDouble(element["DESTX"], CultureInfo.InvariantCulture), 
                y = (int)Convert.ToDouble(element["DESTY"], CultureInfo.InvariantCulture)
            };
		// Convert.ToBoolean accepts the strings true or false in any letter case, and a missing
		// key gives false.
		info.loop = Convert.ToBoolean(element["LOOP"]);
		info.minFrequency = Convert.ToInt32(element["MINFREQUENCY"]);
		info.maxFrequency = Convert.ToInt32(element["MAXFREQUENCY"]);
		info.layer = Convert.ToInt32(element["LAYER"]);
		// Like the positions, the speed is parsed with the invariant culture.
		info.speedVariation = (float)Convert.ToDouble(element["SPEED"], CultureInfo.InvariantCulture);
		
		da.SetAnimInfo(info);
		
		return da;
	}

    /// <summary>
    /// Builds the same component from direct values; the random sound name and its frequencies are
    /// not set here.
    /// </summary>
    public static DecorAnim CreateDecorsAnimElement(string spritename,string animname,string actionSound, string loopSound,int posx, int posy,int layer,int destx, int desty, bool loop,int minfreq, int maxfreq,float speed)
    {
        GameObject gameObject = new GameObject("DecorAnim");
        DecorAnim da = gameObject.AddComponent<DecorAnim>();
        DecorAnimInfo info = new DecorAnimInfo();
        info.spriteName = spritename;
        info.animName = animname;
        info.actionSoundName = actionSound;
        info.loopSoundName = loopSound;
        info.position = new Vector2(posx, posy);
        info.destination = new Vector2(destx, desty);
        info.loop = loop;
        info.minFrequency = minfreq;
        info.maxFrequency = maxfreq;
        info.layer = layer;
        info.speedVariation = speed;
        da.SetAnimInfo(info);
        return da;
    }

	/// <summary>
	/// Always instantiates a sprite, whatever the level-editor flag, unlike the Hashtable overload.
	/// </summary>
	public static Sprite CreateDecorsElement(string spritename, int posx, int posy, int layer)
	{
		Sprite sprite = SpriteSet.InstanciateSprite(spritename);

        Vector2 coordinates = new Vector2(posx,posy);

        sprite.SetPosition(coordinates);
        sprite.SetDrawLayer(layer);

		return sprite;
	}

	public static RouteEngine.Location CreateWaypoint(Hashtable element)
    {
		GameObject f;
		// The first waypoint after a reset creates the container, and later ones find it by name,
		// so it must keep that name while a level loads.
		if(waypoint_count == 0)
		{
			f = new GameObject("Waypoint Container");
		}
		else
		{
			f = GameObject.Find("Waypoint Container");
		}
		
        GameObject go = new GameObject("Waypoint_" + waypoint_count);
        go.transform.parent = f.transform;
		
		// Converts the grid cell to a screen position. The Location then derives its grid cell
		// back from that position, and a cell that does not round-trip is logged as an error but
		// still added.
		Vector2 coordinates = Grid.Instance().GetScreenCenterPosition(Convert.ToInt32(element["POSX"]),Convert.ToInt32(element["POSY"]) );
        go.transform.position = (Vector3)coordinates;
		RouteEngine.Location newLocation = new RouteEngine.Location((string)element["ID"], coordinates);
        if (newLocation.GridPosX != Convert.ToInt32(element["POSX"]) || newLocation.GridPosY != Convert.ToInt32(element["POSY"]))
        {
            Debug.LogError("GridPos mismatch");
        }
		RouteEngine.Add (newLocation);
		// The counter rises only after the object is named, so names run Waypoint_0, Waypoint_1
		// and so on.
		waypoint_count++;
		return newLocation;
	}
	
	public static RouteEngine.Connection CreateConnection(Hashtable element)
	{
		RouteEngine.Location l1, l2;
		// Both IDs must name waypoints already added to RouteEngine.
		l1 = RouteEngine.FindLocation((string)element["LOCATION_1"]);
		l2 = RouteEngine.FindLocation((string)element["LOCATION_2"]);
		
        foreach (RouteEngine.Connection conn in RouteEngine.Connections)
        {
            // A pair counts as a duplicate in either order, so A-B and B-A are the same road.
            if ((conn.A == l1 && conn.B == l2) || (conn.B == l1 && conn.A == l2))
            {
                Debug.LogWarning("Duplicate connection between " + l1.Identifier + ":" + l1.GridCoord + " and " + l2.Identifier + ":" + l2.GridCoord);
                return null;
            }
        }

		// The cost is the distance between the two positions cut to a whole number: points at
		// (0,0) and (30,40) give 50.
		RouteEngine.Connection newConnection = new RouteEngine.Connection(l1, l2, Mathf.Abs((int)(l1.Position - l2.Position).magnitude));

        RouteEngine.Add(newConnection); 	
		
		return newConnection;
	}

	/// <summary>
	/// Call once the level's buildings and connections all exist, and for a continued game after the
	/// saved buildings are restored. Each obstacle still standing closes the roads that cross its
	/// cell; one on no road keeps a null Obstacle and so has no location.
	/// </summary>
	public static void CreateObstacles()
	{
		foreach (Building building in BuildingManager.Instance().GetBuildings())
		{
			if (building.GetBuildingInfo().IsObstacle && !building.mIsObstacleDestroyed)
			{
				// Replaces whatever Obstacle reference the building held before.
				building.Obstacle = RouteEngine.CreateObstacle(building.gridPosX, building.gridPosY);
			}
		}
	}
	
	public static Objective CreateObjective(Hashtable element)
	{
		// Every count is read through Convert.ToInt32, so a key absent from the element gives a
		// requirement of 0.
		Objective objective = new Objective();
		
		objective.Description			   = (string)element["DESCRIPTION"];
		objective.RequiredGold             = Convert.ToInt32(element["REQUIRED_GOLD"]);
		objective.RequiredStone            = Convert.ToInt32(element["REQUIRED_STONE"]);
		objective.RequiredJoy              = Convert.ToInt32(element["REQUIRED_JOY"]);
		objective.RequiredBuilder          = Convert.ToInt32(element["REQUIRED_BUILDER"]);
		objective.RequiredPriest           = Convert.ToInt32(element["REQUIRED_PRIEST"]);
		objective.RequiredHouseLevel1_0    = Convert.ToInt32(element["REQUIRED_HOUSE_LEVEL_1_0"]);
		objective.RequiredHouseLevel1_1    = Convert.ToInt32(element["REQUIRED_HOUSE_LEVEL_1_1"]);
		objective.RequiredHouseLevel1_2    = Convert.ToInt32(element["REQUIRED_HOUSE_LEVEL_1_2"]);
		objective.RequiredHouseLevel1_3    = Convert.ToInt32(element["REQUIRED_HOUSE_LEVEL_1_3"]);
		objective.RequiredHouseLevel2_0    = Convert.ToInt32(element["REQUIRED_HOUSE_LEVEL_2_0"]);
		objective.RequiredHouseLevel2_1    = Convert.ToInt32(element["REQUIRED_HOUSE_LEVEL_2_1"]);
		objective.RequiredHouseLevel2_2    = Convert.ToInt32(element["REQUIRED_HOUSE_LEVEL_2_2"]);
		objective.RequiredHouseLevel2_3    = Convert.ToInt32(element["REQUIRED_HOUSE_LEVEL_2_3"]);
		objective.RequiredHouseLevel3_0    = Convert.ToInt32(element["REQUIRED_HOUSE_LEVEL_3_0"]);
		objective.RequiredHouseLevel3_1    = Convert.ToInt32(element["REQUIRED_HOUSE_LEVEL_3_1"]);
		objective.RequiredHouseLevel3_2    = Convert.ToInt32(element["REQUIRED_HOUSE_LEVEL_3_2"]);
		objective.RequiredHouseLevel3_3    = Convert.ToInt32(element["REQUIRED_HOUSE_LEVEL_3_3"]);
		// The REQUIRED_PYRAMID key feeds the special-building count.
		objective.RequiredSpecialBuilding  = Convert.ToInt32(element["REQUIRED_PYRAMID"]);
		objective.RequiredQuarry           = Convert.ToInt32(element["REQUIRED_QUARRY"]);
		objective.RequiredMarket           = Convert.ToInt32(element["REQUIRED_MARKET"]);
		objective.RequiredTemple           = Convert.ToInt32(element["REQUIRED_TEMPLE"]);
		objective.RequiredPort             = Convert.ToInt32(element["REQUIRED_PORT"]);
		objective.RequiredFountain         = Convert.ToInt32(element["REQUIRED_FOUNTAIN"]);
		objective.RequiredIncense_Offering = Convert.ToInt32(element["REQUIRED_INCENSE_OFFERING"]);
		objective.RequiredObelisk          = Convert.ToInt32(element["REQUIRED_OBELISK"]);
		objective.RequiredRa_Eye           = Convert.ToInt32(element["REQUIRED_RA_EYE"]);
		objective.RequiredStatue           = Convert.ToInt32(element["REQUIRED_STATUE"]);
        objective.RequiredTree             = Convert.ToInt32(element["REQUIRED_TREE"]);
		
		// Registered in both game and editor modes before the objective is returned.
		ObjectiveManager.AddObjective(objective);
		return objective;
	}	
}
