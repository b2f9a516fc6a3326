using Steamworks;

/// <summary>
/// Hands achievements and stats on to the Steam client and stores them there at once.
/// </summary>
public class SteamCommunicator
{
    public void SetAchievement(string name)
    {
        if (SteamUserStats.SetAchievement(name))
            SteamUserStats.StoreStats();
    }

    /// <summary>
    /// A stat Steam does not know yet reads as 0.
    /// </summary>
    public int GetIntStat(string name)
    {
        SteamUserStats.GetStat(name, out int value);
        return value;
    }

    public void SetStat(string name, int value)
    {
        if (SteamUserStats.SetStat(name, value))
            SteamUserStats.StoreStats();
    }

    public void AddToStat(string name, int amount)
    {
        SetStat(name, GetIntStat(name) + amount);
    }
}
