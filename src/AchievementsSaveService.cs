/*
 * Selects the achievements section of the shared save data, or yields null when no data is given.
 */
using SaveSystem;

public class AchievementsSaveService : SaveService<AchievementsSaveData, SaveData>
{
    protected override AchievementsSaveData SaveData(SaveData data)
    {
        if (data == null)
            return null;

        return data.AchievementsSaveData;
    }
}
