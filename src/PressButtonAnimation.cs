/*
 * Plays a button press with DOTween. DoAnimation moves the transform to local z -0.0131 over one
 * second; on completion it kills its sequence, plays a random audio variant and calls
 * BackAnimation, which returns z to 0 over half a second.
 */
using DG.Tweening;
using UnityEngine;

public class PressButtonAnimation : MonoBehaviour
{
    [SerializeField] private Transform _transform;
    [SerializeField] private AudioPlayer _audioPlayer;
    [SerializeField] private AudioSource _audioSource;
    [SerializeField] private AudioStorage _audioStorage;
    private void PlayAudio()
    {
        // Audio is skipped silently when any of the three references is missing; the movement
        // still runs.
        if (_audioPlayer == null || _audioSource == null || _audioStorage == null)
        {
            return;
        }
        _audioPlayer.PlayEvent(_audioStorage.GetRandomAudioEventVariant(), _audioSource);
    }
    public void DoAnimation()
    {
        Sequence sequence = DOTween.Sequence();
        sequence
            .Append(_transform.DOLocalMoveZ(-0.0131f, 1f))
            .OnComplete(() =>
            {
                sequence.Kill();

                PlayAudio();
                BackAnimation();
            });
    }

    public void BackAnimation()
    {
        Sequence sequence = DOTween.Sequence();
        sequence
            .Append(_transform.DOLocalMoveZ(0f, 0.5f))
            .OnComplete(() => { sequence.Kill(); });
    }
}
