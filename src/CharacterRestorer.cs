/*
 * Applies saved character records onto characters that already exist in the CharacterManager. Init
 * empties the three per-type lists and resets their cursors. FillCharacterLists then sorts the
 * current characters into those lists. Each RestoreCharacter call takes the next unused character
 * of the named type and deserializes the record onto it. Records are matched to characters only by
 * order within each type, so the calls must run as Init, then FillCharacterLists, then
 * RestoreCharacter.
 */
using UnityEngine;
using System.Collections.Generic;

public static class CharacterRestorer
{
	#region Fields
	
#pragma warning disable 1591

    private static List<ThiefCharacter> mThieves = new List<ThiefCharacter>();

    private static List<PriestCharacter> mPriests = new List<PriestCharacter>();

    private static List<WorkerCharacter> mWorkers = new List<WorkerCharacter>();
	
    /// <summary>
    /// Cursor to the next thief not yet given a record; RestoreCharacter advances it by one per
    /// thief record.
    /// </summary>
    private static int mThiefIndexToAssign = 0;

    private static int mPriestIndexToAssign = 0;

    private static int mWorkerIndexToAssign = 0;

#pragma warning restore 1591
	
	#endregion
	
    public static void Init()
    {
        mThieves.Clear();
        mPriests.Clear();
        mWorkers.Clear();
        
        mThiefIndexToAssign = 0;
        mPriestIndexToAssign = 0;
        mWorkerIndexToAssign = 0;
    }
    
    /// <summary>
    /// This appends without clearing, so calling it twice without Init between lists every
    /// character twice.
    /// </summary>
    public static void FillCharacterLists()
    {
        List<Character> actives = CharacterManager.Instance().GetCharacters();
        // Sort the characters right away
        foreach (Character c in actives)
        {
            // Exact runtime type match, so subclasses of these three types and all other
            // characters are skipped.
            if (c.GetType() == typeof(PriestCharacter))
            {
                mPriests.Add(c as PriestCharacter);
            }
            else if (c.GetType() == typeof(WorkerCharacter))
            {
                mWorkers.Add(c as WorkerCharacter);
            }
            else if (c.GetType() == typeof(ThiefCharacter))
            {
                mThieves.Add(c as ThiefCharacter);
            }
        }
    }
    
    public static void RestoreCharacter(string type, string[] fields)
    {
        Character cc = null;
        
        // Example: the third "ThiefCharacter" record gets mThieves[2]. A type with more records
        // than listed characters throws at the list index.
        switch (type)
        {
            case "ThiefCharacter":
                cc = mThieves[mThiefIndexToAssign];
                mThiefIndexToAssign += 1;
                break;
                
            case "PriestCharacter":
                cc = mPriests[mPriestIndexToAssign];
                mPriestIndexToAssign += 1;
                break;
                
            case "WorkerCharacter":
                cc = mWorkers[mWorkerIndexToAssign];
                mWorkerIndexToAssign += 1;
                break;
        }
        
        SceneSerializer.Deserialize(fields, cc);
        // Runs after Deserialize so that these calls see the loaded field values.
        cc.RestoreSerializedValues();
        cc.Restore();
        // The path is rebuilt only when both ends were restored.
        if (cc.GetOriginLocation() != null && cc.GetDestinationLocation() != null)
        {
            cc.RestorePath(cc.GetOriginLocation(), cc.GetDestinationLocation());
        }
    }
}
