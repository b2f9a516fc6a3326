/*
 * Phone that rings while orders are waiting and none is active, and opens the phone call window
 * when used. Update starts a repeating ring whenever the phone is idle, has no current order and
 * has generated orders. UsePhone opens the window and cancels the ring, and StopUse closes the
 * session and resumes ringing if orders still wait. Accepting or rejecting goes through the
 * OrdersManager, with the caller's dialogue sent as a side notification. Muting silences only the
 * ring audio and sends a reminder every ten rings.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class PhoneStation : MonoBehaviour, IServiceLocatorComponent, IInteractable
{
    [ServiceLocatorComponent(true     , false)]
    private OrdersManager _ordersManager;
    
    [ServiceLocatorComponent(true, false)]
    private CursorManager _cursorManager;
    
    [ServiceLocatorComponent(true, false)]
    private NotificationsSystem _notificationsSystem;
    
    [ServiceLocatorComponent(true, false)]
    private TutorialManager _tourialManager;
    
    [SerializeField]
    private PhoneCallUI _phoneCallPrefabUI;

    [SerializeField]
    private Animator _phoneAnimator;

    /// <summary>
    /// Seconds between successive PhoneRing calls.
    /// </summary>
    [SerializeField]
    private float _phoneRingInvokeTime;
    
    [SerializeField]
    private AudioPlayer _audioPlayer;

    [SerializeField]
    private AudioStorage _audioStorageRinging;
    
    [SerializeField]
    private AudioSource _audioSourceRinging;
    
    [SerializeField]
    private AudioStorage _audioStoragePickUp;
    
    [SerializeField]
    private AudioSource _audioSourcePickUp;
    
    [SerializeField]
    private AudioStorage _audioStoragePutDown;
    
    [SerializeField]
    private AudioSource _audioSourcePutDown;
    
    private PhoneCallUI _createdPhoneCallUI;
    /// <summary>
    /// Opens the window while blocking the player; StopUse releases that block.
    /// </summary>
    private readonly BlockingWindowOpener<PhoneCallUI> _windowOpener = new();

    private bool _mute;
    /// <summary>
    /// Guards against starting InvokeRepeating again on every frame once ringing has begun.
    /// </summary>
    private bool _phoneRings;
    /// <summary>
    /// True while the call window is open. It stops Update from starting the ring again.
    /// </summary>
    private bool _inUse;
    private int _ringsDuringMute;
    
    public ServiceLocator MyServiceLocator { get; set; }
    [field: SerializeField] public List<FailureReason> IgnoreReasons { get; set; }

    private void Update()
    {
        if (_inUse) return;
        
        if (_ordersManager.CurrentOrder == null && _phoneRings == false && _ordersManager.GeneratedOrders is { Count: > 0 })
        {
            StartPhoneRingsInvoking();
        }
    }

    public void UsePhone()
    {
        // The pickup sound plays even when an active order makes this return without opening the
        // window.
        PlayAudioPickUp();
        if (_ordersManager.CurrentOrder != null) return;

        _inUse = true;

        CreateWindow();

        // Stops the ring sound and every pending invoke once the window is open, and clears
        // _phoneRings so ringing can start again later.
        CancelPhoneRing();
    }

    private void CreateWindow()
    {
        if (_windowOpener == null) return;
        _windowOpener.OnOpenWindow(_phoneCallPrefabUI, out _createdPhoneCallUI);

        if (_createdPhoneCallUI == null) return;
        
        _createdPhoneCallUI.InitializeWindow(_ordersManager, this);
    }

    /// <summary>
    /// Ends a phone session by playing the hang-up sound, hiding the cursor and unblocking the
    /// player. Ringing resumes at once if no order is active and generated orders remain.
    /// </summary>
    public void StopUse()
    {
        PlayAudioPutDown();
        
        _cursorManager.DeactivateCursor();
        _windowOpener.UnblockPlayer();
        
        _inUse = false;
        
        if (_ordersManager.CurrentOrder == null && _ordersManager.GeneratedOrders.Count > 0)
            StartPhoneRingsInvoking();
    }

    public void ApplyOrder(Order order)
    {
        NPCInfo npcInfo = order.NPCInfo;
        if (npcInfo.AcceptDialogues is { Count: > 0 })
            _notificationsSystem.SendSideNotification(npcInfo.GetRandomDialogue(npcInfo.AcceptDialogues),
                NotificationType.Information, npcInfo);
        
        // StopUse runs after the manager has applied the order, so its ringing check sees the
        // updated order state.
        _ordersManager.ApplyOrder(order);
        StopUse();
    }

    public bool CheckIsTutorial()
    {
        // Sends a warning notification as a side effect, so callers only need to stop when this
        // returns true.
        if (_tourialManager.IsTutorial)
        {
            _notificationsSystem.SendCenterNotification(TranslationKeys.CannotDeclineAnOrder, NotificationType.Warning);
            return true;
        }

        return false;
    }
    
    public void RejectOrder(Order order)
    {
        NPCInfo npcInfo = order.NPCInfo;
        if (npcInfo.RejectDialogues is { Count: > 0 })
            _notificationsSystem.SendSideNotification(npcInfo.GetRandomDialogue(npcInfo.RejectDialogues),
                NotificationType.Information, npcInfo);
        
        _ordersManager.RejectOrder(order);

        // The window stays open while other orders remain, so PhoneCallUI can show the next one;
        // it closes only when none are left.
        if (_ordersManager.GeneratedOrders.Count <= 0)
        {
            StopUse();
        }
    }

    public void MutePhone()
    {
        PlayAudioPickUp();
        _mute = !_mute;
        // Muting silences only the ring audio source. The ring animation still plays, and the
        // count of muted rings restarts at zero after unmuting.
        _audioSourceRinging.mute = _mute;

        if (!_mute) _ringsDuringMute = 0;
        
        _notificationsSystem.SendSideNotification(_mute == true ? TranslationKeys.MutedPhone : TranslationKeys.UnmutedPhone, NotificationType.Warning);
    }

    public void StartPhoneRingsInvoking()
    {
        // The method is invoked by its string name, so renaming PhoneRing breaks ringing without a
        // compile error. The first ring happens immediately.
        InvokeRepeating("PhoneRing", 0f, _phoneRingInvokeTime);
        _phoneRings = true;
    }

    public void CheckOrderIsAvailable(ReferenceValue<bool> available)
    {
        // Uses the same rule as CanBeInteractedWith and reports the result through the shared
        // reference value.
        if (_ordersManager.CurrentOrder != null || _ordersManager.GeneratedOrders.Count <= 0)
        {
            available.Value = false;
        }
        else
        {
            available.Value = true;
        }
    }

    private void PhoneRing()
    {
        if (_mute)
        {
            // While muted, each ring is counted. On the tenth ring a reminder is sent and the
            // count drops back to 0, so a reminder follows every ten rings.
            _ringsDuringMute++;
            if (_ringsDuringMute >= 10)
            {
                _notificationsSystem.SendSideNotification(TranslationKeys.RemindingMutedPhone, NotificationType.Information);
                _ringsDuringMute = 0;
            }
        }
        
        _phoneAnimator.SetTrigger("Rings");
        
        PlayAudioRinging();
    }
    
    private void CancelPhoneRing()
    {
        StopAudioRinging();
        
        // With no arguments, CancelInvoke stops every pending Invoke on this component, not only
        // the ring.
        CancelInvoke();
        _phoneRings = false;
    }
    
    private void PlayAudioRinging()
    {
        // Each audio helper returns silently when any reference it needs is unassigned.
        if (_audioPlayer == null || _audioSourceRinging == null || _audioStorageRinging == null) return;
        _audioPlayer.PlayEvent(_audioStorageRinging.GetRandomAudioEventVariant(), _audioSourceRinging);
    }
    
    private void PlayAudioPickUp()
    {
        if (_audioPlayer == null || _audioSourcePickUp == null || _audioStoragePickUp == null || _audioStoragePickUp.AudioDatabase == null) return;
        _audioPlayer.PlayEvent(_audioStoragePickUp.GetRandomAudioEventVariant(), _audioSourcePickUp);
    }
    
    private void PlayAudioPutDown()
    {
        if (_audioPlayer == null || _audioSourcePutDown == null || _audioStoragePutDown == null || _audioStoragePutDown.AudioDatabase == null) return;
        _audioPlayer.PlayEvent(_audioStoragePutDown.GetRandomAudioEventVariant(), _audioSourcePutDown);
    }
    
    private void StopAudioRinging()
    {
        if (_audioPlayer == null || _audioSourceRinging == null || _audioStorageRinging == null) return;
        _audioPlayer.StopAudio(_audioSourceRinging);
    }

    public bool CanBeInteractedWith(
        out HashSet<FailureReason> failureReasons,
        ServiceLocator caller = null, 
        ServiceLocator itemInHand = null, 
        ServiceLocator itemInInteraction = null)
    {
        failureReasons = new HashSet<FailureReason>();

        // The phone is unavailable while an order is in progress or when no generated orders are
        // waiting.
        if (_ordersManager.CurrentOrder != null || _ordersManager.GeneratedOrders.Count <= 0)
        {
            failureReasons.Add(FailureReason.Unavailable);
        }
        
        return failureReasons.Count == 0;
    }
}
