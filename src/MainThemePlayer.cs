/*
 * Plays a list of clips on one AudioSource as a looping playlist. Start plays a random first clip.
 * Whenever Update finds the source silent, it moves to the next index and wraps to zero after the
 * last clip.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainThemePlayer : MonoBehaviour
{
    [SerializeField] private AudioSource _audioSource;
    [SerializeField] private List<AudioClip> _mainThemes;

    private int _currentPlayingTheme;

    private void Start()
    {
        PlayClip(SelectRandomClip());
    }

    private void Update()
    {
        if (!_audioSource.isPlaying)
        {
            PlayClip(SelectNextTheme());
        }
    }

    private int SelectRandomClip()
    {
        // Random.Range with int arguments excludes the maximum, so a count of 3 gives 0, 1 or 2.
        // An empty list gives 0, and PlayClip then returns early.
        return _currentPlayingTheme = Random.Range(0, _mainThemes.Count);
    }

    private void PlayClip(int clipIndex)
    {
        if (_audioSource == null || _mainThemes == null || _mainThemes.Count <= 0)
        {
            return;
        }

        _audioSource.clip = _mainThemes[clipIndex];
        _audioSource.Play();
    }

    private int SelectNextTheme()
    {
        _currentPlayingTheme++;
        if (_currentPlayingTheme >= _mainThemes.Count)
        {
            _currentPlayingTheme = 0;
        }

        return _currentPlayingTheme;
    }
}
