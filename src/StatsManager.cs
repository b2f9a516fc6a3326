using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records every action stat the game reports, keyed by the stat's Guid, lets each achievement
/// check it, and tells listeners such as the quests.
/// </summary>
public class StatsManager : MonoBehaviour, IServiceLocatorComponent, IStatsManager
{
    [SerializeField] private AchievementsDatabase _achievementsDatabase;

    public ServiceLocator MyServiceLocator { get; set; }

    public event Action<ActionStat> OnStatisticAdded;

    public Dictionary<string, List<AActionStatData>> Statistics { get; set; } = new Dictionary<string, List<AActionStatData>>();

    /// <summary>
    /// Every call adds one entry, null data included, so an entry list's count is how often the
    /// stat was recorded. A null stat records nothing and returns false.
    /// </summary>
    public bool AddStat(ActionStat stat, AActionStatData statData = null)
    {
        if (stat == null)
            return false;

        stat.Data = statData;

        if (!Statistics.TryGetValue(stat.Guid, out List<AActionStatData> entries))
        {
            entries = new List<AActionStatData>();
            Statistics[stat.Guid] = entries;
        }

        entries.Add(statData);

        if (_achievementsDatabase != null)
        {
            foreach (Achievement achievement in _achievementsDatabase.EntryList)
            {
                if (achievement != null)
                    achievement.TryPerform(stat, statData);
            }
        }

        OnStatisticAdded?.Invoke(stat);
        return true;
    }

    void IStatsManager.AddStat(ActionStat stat, AActionStatData statData) => AddStat(stat, statData);
}
