using UnityEngine;

/// <summary>
/// Asset for one Steam achievement or stat, performed when its action stat is recorded.
/// Subclasses add their own conditions and decide what to send to Steam.
/// </summary>
public abstract class Achievement : ScriptableObject
{
    [SerializeField] protected ActionStat _actionStat;
    [SerializeField] protected string _steamName;

    protected readonly SteamCommunicator _steamCommunicator = new SteamCommunicator();

    /// <summary>
    /// True when the recorded stat is the one this achievement waits for; the base ignores
    /// statData.
    /// </summary>
    public virtual bool TryPerform(ActionStat executedActionStat, AActionStatData statData = null)
    {
        if (executedActionStat == null || _actionStat == null)
            return false;

        return executedActionStat.Guid == _actionStat.Guid;
    }
}
