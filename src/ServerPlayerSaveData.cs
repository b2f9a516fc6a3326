using System;

/// <summary>
/// The player's part of the save: where the player's camera stood.
/// </summary>
[Serializable]
public class ServerPlayerSaveData
{
    public LocalizationSaveInfo PlayerCameraLocalization = new LocalizationSaveInfo();
}
