using System;

namespace SaveSystem
{
    /// <summary>
    /// The achievements' part of the save, handed by AchievementsSaveService to the
    /// ISaveable&lt;AchievementsSaveData&gt; components beside it.
    /// </summary>
    [Serializable]
    public class AchievementsSaveData
    {
    }
}
