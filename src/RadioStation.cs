/*
 * Mutes or unmutes the AudioSource fetched from the same GameObject in Awake, without stopping
 * playback.
 */
using UnityEngine;

public class RadioStation : MonoBehaviour
{
	private AudioSource _audioSource;

	private void Awake()
	{
		_audioSource = GetComponent<AudioSource>();
	}

	public void MuteRadioStation() => _audioSource.mute = true;
	public void UnMuteRadioStation() => _audioSource.mute = false;
}
