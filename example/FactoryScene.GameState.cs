// The engine's part: the debug panel's buttons and the achievements, as the scene and their assets set them.
using UnityEngine;

public partial class FactoryScene
{
    /// <summary>
    /// The debug panel's cards (money, reputation, orders, unlocks) and two achievements on the
    /// quest shelf's placement stat: a Steam achievement and a Steam stat, both for decoration items.
    /// The save manager on the scene root saves and loads the game.
    /// </summary>
    partial void BuildGameState()
    {
        GameObject debugTools = Add("DebugTools");
        Add("Money", debugTools).AddComponent<AddMoneyVisualDebugger>();
        Add("Reputation", debugTools).AddComponent<AddReputationVisualDebugger>();
        Add("Orders", debugTools).AddComponent<GenerateOrderVisualDebugger>();
        Add("Unlocks", debugTools).AddComponent<UnlockAllUpgradesVisualDebugger>();

        GameObject shelf = Root.transform.Find("QuestShelf").gameObject;
        ActionStat placedStat = (ActionStat)EngineLoop.GetField(shelf.GetComponent<DropItemOnTargetAction>(), "_performedStat");
        AchievementsDatabase achievements = ScriptableObject.CreateInstance<AchievementsDatabase>();
        achievements.Entries["shelve-decoration"] = Achievement<SteamAchievementItemData>("ACH_SHELVE_DECORATION", placedStat);
        achievements.Entries["decorations-shelved"] = Achievement<SteamStatItemType>("STAT_DECORATIONS_SHELVED", placedStat);
        Set(Root.GetComponentInChildren<StatsManager>(true), "_achievementsDatabase", achievements);
    }

    private static T Achievement<T>(string steamName, ActionStat stat) where T : Achievement
    {
        T achievement = ScriptableObject.CreateInstance<T>();
        achievement.name = steamName;
        Set(achievement, "_steamName", steamName);
        Set(achievement, "_actionStat", stat);
        Set(achievement, "_itemTypes", new System.Collections.Generic.List<ItemType> { ItemType.Decoration });
        return achievement;
    }
}
