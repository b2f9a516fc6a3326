/*
 * A ScriptableObject holding string tags for audio parameters such as center frequency, cutoff and
 * resonance. Each field has a default that the asset can override in the inspector.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AudioParametersTags", menuName = "ScriptableObjects/Databases/AudioParameterTags")]
public class AudioParametersTags : ScriptableObject
{
    public string CenterFrequency = "CenterFreq";
    public string OctaveRange = "OctaveRange";
    public string FrequencyGain = "FrequencyGain";
    public string CutOffFrequency = "CutoffFreq";
    public string Resonance = "Resonance";
}
