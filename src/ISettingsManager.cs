/*
 * Gives access to the global render Volume and its default VolumeProfile.
 */
using UnityEngine.Rendering;

public interface ISettingsManager
{
    Volume GetGlobalVolume();
    VolumeProfile GetDefaultProfile();
}
