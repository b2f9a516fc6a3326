/*
 * Keeps statistics as string-keyed lists of stat data, adds a stat with optional data, and exposes
 * an event for added statistics.
 */
using System;
using System.Collections.Generic;

public interface IStatsManager
{
    event Action<ActionStat> OnStatisticAdded;
    Dictionary<string, List<AActionStatData>> Statistics { get; set; }
    void AddStat(ActionStat stat, AActionStatData statData = null);
}
