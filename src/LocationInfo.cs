/*
 * Asset holding a location's localized name, its type and its audio mixer group.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(fileName = "Location Info", menuName = "ScriptableObjects/Location/Location info")]
public class LocationInfo : ScriptableObject
{
    public LocalizedString LocationName;
    public LocationType LocationType;

    public AudioMixerGroup AudioMixerGroup;
}
