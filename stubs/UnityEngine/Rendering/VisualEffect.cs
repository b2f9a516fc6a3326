// Stand-in for UnityEngine.VFX.VisualEffect (Visual Effect Graph): holds the exposed parameters and events the game sets, and counts plays.
using System.Collections.Generic;

namespace UnityEngine.VFX
{
    public class VisualEffect : Behaviour
    {
        [SerializeField] private List<string> _names = new List<string>();
        [SerializeField] private List<object> _values = new List<object>();

        public bool culled { get; set; }
        public int PlayCount { get; private set; }
        public bool Playing { get; private set; }
        public List<string> SentEvents { get; } = new List<string>();

        public void Play() { PlayCount++; Playing = true; }
        public void Stop() => Playing = false;
        public void SendEvent(string eventName) => SentEvents.Add(eventName);

        /// <summary>
        /// A name counts here only once a value of that type has been set under it, whereas Unity's
        /// HasFloat and the other Has methods check the graph's exposed properties.
        /// </summary>
        private bool Has<T>(string name) { int i = _names.IndexOf(name); return i >= 0 && _values[i] is T; }
        private T Get<T>(string name) { int i = _names.IndexOf(name); return i >= 0 && _values[i] is T v ? v : default; }
        private void Set(string name, object value)
        {
            int i = _names.IndexOf(name);
            if (i >= 0) _values[i] = value; else { _names.Add(name); _values.Add(value); }
        }

        public bool HasFloat(string name) => Has<float>(name);
        public float GetFloat(string name) => Get<float>(name);
        public void SetFloat(string name, float f) => Set(name, f);
        public bool HasInt(string name) => Has<int>(name);
        public int GetInt(string name) => Get<int>(name);
        public void SetInt(string name, int i) => Set(name, i);
        public bool HasBool(string name) => Has<bool>(name);
        public bool GetBool(string name) => Get<bool>(name);
        public void SetBool(string name, bool b) => Set(name, b);
        public bool HasVector3(string name) => Has<Vector3>(name);
        public Vector3 GetVector3(string name) => Get<Vector3>(name);
        public void SetVector3(string name, Vector3 v) => Set(name, v);
    }
}
