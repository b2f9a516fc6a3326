/*
 * Maps each SFXType to its own player, source and storage so callers can start a sound, or stop a
 * looping one, by enum value. Also fires the selling animation trigger and hands control back to
 * the customer controller when asked to continue shopping.
 */
using UnityEngine;

public class ChocolateVendingMachineAnimationController : MonoBehaviour, IPlayAudio
{
    /// <summary>
    /// Each value selects one player/source/storage triple below. Only TransportLoop and
    /// LineWorkingLoop can be stopped through StopLoopedAudio.
    /// </summary>
    public enum SFXType
    {
        BackdoorOpen,
        BackdoorClose,
        TransportLoop,
        DropIntoBasket,
        LineWorkingLoop
    }
    
    [Header("Backdoor Door Open")] [SerializeField]
    private AudioPlayer _audioPlayerBackdoorOpen;

    [SerializeField] private AudioSource _audioSourceBackdoorOpen;
    [SerializeField] private AudioStorage _audioStorageBackdoorOpen;

    [Header("Backdoor Door Close")] [SerializeField]
    private AudioPlayer _audioPlayerBackdoorClose;

    [SerializeField] private AudioSource _audioSourceBackdoorClose;
    [SerializeField] private AudioStorage _audioStorageBackdoorClose;

    [Header("Transport Loop")] [SerializeField]
    private AudioPlayer _audioPlayerTransportLoop;

    [SerializeField] private AudioSource _audioSourceTransportLoop;
    [SerializeField] private AudioStorage _audioStorageTransportLoop;

    [Header("Chocolate Dropping")] [SerializeField]
    private AudioPlayer _audioPlayerDropIntoBasket;

    [SerializeField] private AudioSource _audioSourceDropIntoBasket;
    [SerializeField] private AudioStorage _audioStorageDropIntoBasket;

    [Header("Line Working Loop")] [SerializeField]
    private AudioPlayer _audioPlayerLineWorkingLoop;

    [SerializeField] private AudioSource _audioSourceLineWorkingLoop;
    [SerializeField] private AudioStorage _audioStorageLineWorkingLoop;

    [Header("Animator")]
    [SerializeField] private Animator _animator;
    /// <summary>
    /// Name of the animator trigger fired by StartSellingAnimation.
    /// </summary>
    [SerializeField] private string _animationTriggerName;

    /// <summary>
    /// Receives the continue call from ContinueShopping.
    /// </summary>
    [SerializeField] private ChocolateVendingMachineCustomerController _chocolateVendingMachineCustomerController;

    /// <summary>
    /// Every listed case plays its matching triple through the IPlayAudio default; an unlisted
    /// value returns silently.
    /// </summary>
    public void PlayAudio(SFXType sfxToPlay)
    {
        switch (sfxToPlay)
        {
            case SFXType.BackdoorOpen:
                ((IPlayAudio)this).PlayAudio(_audioPlayerBackdoorOpen, _audioSourceBackdoorOpen, _audioStorageBackdoorOpen);
                break;
            case SFXType.BackdoorClose:
                ((IPlayAudio)this).PlayAudio(_audioPlayerBackdoorClose, _audioSourceBackdoorClose, _audioStorageBackdoorClose);
                break;
            case SFXType.TransportLoop:
                ((IPlayAudio)this).PlayAudio(_audioPlayerTransportLoop, _audioSourceTransportLoop, _audioStorageTransportLoop);
                break;
            case SFXType.DropIntoBasket:
                ((IPlayAudio)this).PlayAudio(_audioPlayerDropIntoBasket, _audioSourceDropIntoBasket, _audioStorageDropIntoBasket);
                break;
            case SFXType.LineWorkingLoop:
                ((IPlayAudio)this).PlayAudio(_audioPlayerLineWorkingLoop, _audioSourceLineWorkingLoop, _audioStorageLineWorkingLoop);
                break;
            default:
                return;
        }
    }

    /// <summary>
    /// Only the two loop types stop anything; any other value falls through the switch with no
    /// effect.
    /// </summary>
    public void StopLoopedAudio(SFXType sfxToStop)
    {
        switch (sfxToStop)
        {
            case SFXType.TransportLoop:
                ((IPlayAudio)this).StopAudio(_audioPlayerTransportLoop, _audioSourceTransportLoop);
                break;
            case SFXType.LineWorkingLoop:
                ((IPlayAudio)this).StopAudio(_audioPlayerLineWorkingLoop, _audioSourceLineWorkingLoop);
                break;
        }
    }

    /// <summary>
    /// The controller then stops its emergency timer, pays the pending money, clears IsSelling and
    /// schedules the next customer.
    /// </summary>
    public void ContinueShopping()
    {
        _chocolateVendingMachineCustomerController.ContinueShoppingAfterSelling();
    }

    /// <summary>
    /// Sets the trigger named in the inspector; with an empty or wrong name, no transition fires.
    /// </summary>
    public void StartSellingAnimation()
    {
        _animator.SetTrigger(_animationTriggerName);
    }
}
