using System;

/// <summary>
/// Where an object stood: its position and rotation.
/// </summary>
[Serializable]
public class LocalizationSaveInfo
{
    public SaveVector3 StartPostion;
    public SaveQuaternion StartRotation;
}
