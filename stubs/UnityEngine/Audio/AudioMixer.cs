// Stand-in for UnityEngine.Audio's AudioMixer, AudioMixerGroup and AudioMixerSnapshot (Unity engine): hold the exposed values and the snapshot last moved to.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _values = new Dictionary<string, float>();
        public AudioMixerSnapshot CurrentSnapshot { get; internal set; }
        public bool SetFloat(string name, float value) { _values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; set; }
        public void TransitionTo(float timeToReach) { if (audioMixer != null) audioMixer.CurrentSnapshot = this; }
    }
}
