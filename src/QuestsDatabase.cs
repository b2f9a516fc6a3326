using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ScriptableObject that contains all the quests.
/// </summary>
[CreateAssetMenu(fileName = "Quests Database", menuName = "ScriptableObjects/Quests/Quests Database")]
public class QuestsDatabase : DatabaseElement<Quest>
{
    public override List<string> GetPath()
    {
        return new List<string>();
    }

    /// <summary>
    /// Clears all quests databse data.
    /// </summary>
    public void ClearQuests()
    {
        // Resets every quest entry in turn. The log line is written even when the list is empty.
        foreach (Quest quest in EntryList)
        {
            quest.ClearQuests();
        }

        Debug.Log("Cleared all quests");
    }
}
