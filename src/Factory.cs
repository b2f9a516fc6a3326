using System;
using I2.Loc;
using UnityEngine;

/// <summary>
/// One factory on the leaderboard: its name, place, points, league and icon.
/// </summary>
[Serializable]
public class Factory
{
    public LocalizedString Name;
    public int Place;
    public int Points;
    public LeagueType LeagueType;
    public int IconIndex;
    public Sprite Icon;
    public bool IsMyFactory;

    /// <summary>
    /// The name as the current language shows it.
    /// </summary>
    public string MyFactoryName => Name;
}
