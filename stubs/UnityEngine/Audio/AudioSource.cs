// Stand-in for UnityEngine.AudioSource and AudioClip (Unity engine): a source records the clips it plays and reports isPlaying by the loop's clock.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip() { }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip _clip;
        [SerializeField] private float _volume = 1f;
        [SerializeField] private float _pitch = 1f;
        [SerializeField] private bool _loop;
        [SerializeField] private bool _mute;
        [SerializeField] private float _spatialBlend;
        [SerializeField] private AudioMixerGroup _outputAudioMixerGroup;
        private bool _playing, _paused;
        private float _startedAt, _pausedTime, _oneShotsUntil;

        public List<AudioClip> PlayedClips { get; } = new List<AudioClip>();

        public AudioClip clip { get => _clip; set => _clip = value; }
        public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }
        public float pitch { get => _pitch; set => _pitch = value; }
        public bool loop { get => _loop; set => _loop = value; }
        public bool mute { get => _mute; set => _mute = value; }
        public float spatialBlend { get => _spatialBlend; set => _spatialBlend = Mathf.Clamp01(value); }
        public AudioMixerGroup outputAudioMixerGroup { get => _outputAudioMixerGroup; set => _outputAudioMixerGroup = value; }

        // Seconds into the clip: the loop's time since Play, less pauses, wrapped when looping.
        public float time
        {
            get
            {
                if (!_playing) return 0f;
                // Pitch is not applied and the clock is Time.time, so at pitch 2 or under a
                // changed timeScale this time still tracks the game clock one to one, unlike
                // Unity's playback.
                float t = _paused ? _pausedTime : Time.time - _startedAt;
                float length = _clip != null ? _clip.length : 0f;
                return _loop && length > 0f ? t % length : Math.Min(t, length);
            }
            set { _startedAt = Time.time - value; _pausedTime = value; }
        }

        public bool isPlaying =>
            isActiveAndEnabled && (Time.time < _oneShotsUntil || _playing && !_paused && _clip != null && (_loop || Time.time - _startedAt < _clip.length));

        public void Play()
        {
            if (!isActiveAndEnabled || _clip == null) return;
            PlayedClips.Add(_clip);
            _playing = true; _paused = false; _startedAt = Time.time;
        }
        public void PlayDelayed(float delay)
        {
            if (!isActiveAndEnabled || _clip == null) return;
            PlayedClips.Add(_clip);
            _playing = true; _paused = false; _startedAt = Time.time + delay;
        }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            // volumeScale is ignored; Unity scales this shot's loudness by it.
            if (!isActiveAndEnabled || clip == null) return;
            PlayedClips.Add(clip);
            _oneShotsUntil = Math.Max(_oneShotsUntil, Time.time + clip.length);
        }
        public void Stop() { _playing = false; _paused = false; _oneShotsUntil = 0f; }
        public void Pause()
        {
            if (!_playing || _paused) return;
            _pausedTime = Time.time - _startedAt;
            _paused = true;
        }
        public void UnPause()
        {
            if (!_paused) return;
            _startedAt = Time.time - _pausedTime;
            _paused = false;
        }

        // Plays the clip from a new object at the point, which is destroyed when the clip ends.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (clip == null) return;
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            // The new source keeps spatialBlend at 0; Unity's sets it to 1, so that the clip
            // sounds from the point.
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Destroy(go, clip.length);
        }
    }
}
