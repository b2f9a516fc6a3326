using System;

/// <summary>
/// The upgrade that was unlocked.
/// </summary>
[Serializable]
public class UpgradeTypeStatData : AActionStatData
{
    public UnlockType UnlockType;

    public UpgradeTypeStatData(UnlockType unlockType)
    {
        UnlockType = unlockType;
    }
}
