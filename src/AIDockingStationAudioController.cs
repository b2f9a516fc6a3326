/*
 * Plays the docking station's sounds through IPlayAudio.PlayAudio with its last argument true: a
 * fixed docking sound, a fixed up-and-down movement sound, or one player from a list chosen by
 * index or at random.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIDockingStationAudioController : MonoBehaviour, IPlayAudio
{
    [SerializeField] private AudioPlayer _audioPlayerDockNuggat;
    [SerializeField] private AudioSource _audioSourceDockNuggat;
    [SerializeField] private AudioStorage _audioStorageDockNuggat;

    [SerializeField] private AudioPlayer _audioPlayerUpDownMove;
    [SerializeField] private AudioSource _audioSourceUpDownMove;
    [SerializeField] private AudioStorage _audioStorageUpDownMove;

    [SerializeField] private List<AudioPlayer> _dockingMachineAudioPlayers;

    private void PlayRandomSFX()
    {
        PlaySFX(Random.Range(0, _dockingMachineAudioPlayers.Count));
    }
    private void PlaySFX(int selectedAudio)
    {
        // A negative index picks at random; the integer Random.Range excludes its upper bound, so
        // picks fall in 0 to Count - 1.
        var randomAudioPlayer = _dockingMachineAudioPlayers[selectedAudio >= 0 ? selectedAudio : Random.Range(0, _dockingMachineAudioPlayers.Count)];
        // Source and storage are looked up on the chosen player's own GameObject and stay null
        // when absent.
        randomAudioPlayer.TryGetComponent(out AudioSource randomAudioSource);
        randomAudioPlayer.TryGetComponent(out AudioStorage randomAudioStorage);
        ((IPlayAudio)this).PlayAudio(randomAudioPlayer, randomAudioSource, randomAudioStorage, true);
    }
    
    private void PlayDockingSFX()
    {
        ((IPlayAudio)this).PlayAudio(_audioPlayerDockNuggat, _audioSourceDockNuggat, _audioStorageDockNuggat, true);
    }
    
    private void PlayUpDownSFX()
    {
        ((IPlayAudio)this).PlayAudio(_audioPlayerUpDownMove, _audioSourceUpDownMove, _audioStorageUpDownMove, true);
    }
}
