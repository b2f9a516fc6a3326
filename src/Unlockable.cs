/*
 * Switches one scene piece between locked and unlocked. Unlock turns on listed visuals and
 * colliders, marks listed unlockables, and turns off another set along with their progression
 * upgrades. It also hides the hologram, then notifies, records a stat and raises an event; Lock
 * reverses only the first five lists. Services come from fields marked ServiceLocatorComponent,
 * and each one is checked for null before use, so a missing service skips that step.
 * CanBeInteractedWith gathers the reasons an interaction is refused, and Awake calls the
 * overridable Initialize.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.Events;
using System.Linq;

[System.Serializable]
public class Unlockable : MonoBehaviour, IServiceLocatorComponent, IUnlockable, IInteractable, IPlayAudio
{
    [ServiceLocatorComponent] protected ReputationManager _reputationManager;
    [ServiceLocatorComponent] protected ProgressionManager _progressionManager;
    [ServiceLocatorComponent] protected NotificationsSystem _notificationsSystem;
    [ServiceLocatorComponent] protected StatsManager _statsManager;

    [SerializeField] private int _availableFromLevel = 1;
    [SerializeField] private UnlockType _unlockType;
    [SerializeField] private UnlockType _requiredUnlockType = UnlockType.None;
    [SerializeField] private bool _checkReputationLevel;
    [SerializeField] private bool _unlockByReputation;
    [SerializeField] private bool _showRewardNotification = true;
    [SerializeField] private bool _updateAstarGraph;
    [SerializeField] private bool _isAdditionalUnlockable;
    [SerializeField] private bool _requireAdditionalUnlock;
    [SerializeField] private ActionStat _unlockActionStat;
    [SerializeField] private UnityEvent _actionOnUnlock;
    [SerializeField] private UnityEvent _actionOnLock;
    [SerializeField] private GameObject _hologramVisual;
    [SerializeField] private List<GameObject> _visualsToActivate;
    [SerializeField] private List<GameObject> _unlockablesToActivate;
    [SerializeField] private List<Collider> _collidersToActivate;
    [SerializeField] private List<GameObject> _visualsToDeactivate;
    [SerializeField] private List<Unlockable> _unlockablesToDeactivate;
    [SerializeField] private List<Collider> _collidersToDeactivate;
    [SerializeField] private List<GameObject> _objectsToDeactivateWhenThisIsActivated;

    [SerializeField] private AudioPlayer _audioPlayer;
    [SerializeField] private AudioSource _audioSource;
    [SerializeField] private AudioStorage _audioStorage;

    public ServiceLocator MyServiceLocator { get; set; }
    public bool IsUnlocked { get; set; }
    public bool CheckReputationLevel { get { return _checkReputationLevel; } }
    public UnlockType UnlockType { get { return _unlockType;} }
    public int AvailableFromLevel { get { return _availableFromLevel; } }
    public bool UnlockByReputation { get { return _unlockByReputation; } }

    /// <summary>
    /// Another IUnlockable on this GameObject, kept in step with IsUnlocked. It may be this
    /// component itself, since Unlockable implements IUnlockable.
    /// </summary>
    private IUnlockable _unlockable;
    [field: SerializeField] public List<FailureReason> IgnoreReasons { get; set; }
    /// <summary>
    /// Set when ToggleHologram hid _objectsToDeactivateWhenThisIsActivated, so a later call with
    /// false shows them again.
    /// </summary>
    private bool _deactivated;

    /// <summary>
    /// Clears the required type when no extra unlock is required.
    /// </summary>
    private void OnRequireAdditionalUnlock()
    {
        if (_requireAdditionalUnlock) return;
        _requiredUnlockType = UnlockType.None;
    }

    private void Awake()
    {
        Initialize();
    }

    protected virtual void Initialize()
    {
        gameObject.TryGetComponent(out _unlockable);
    }

    /// <summary>
    /// Если state = true, тогда скрываем объекты из _objectsToDeactivateWhenThisIsActivated, и сохраняем факт, что они были скрыты
    /// При state = false, включаем эти объекты, если были скрыты
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    public bool ToggleHologram(bool state)
    {
        if (_hologramVisual == null) return false;

        if (IsUnlocked) return false;

        Toggle(new List<GameObject> { _hologramVisual }, state);

        // All returns true for an empty list, so _deactivated is then set with nothing hidden. If
        // any listed object is already inactive, none are hidden.
        if (state && _objectsToDeactivateWhenThisIsActivated.All(obj => obj.activeInHierarchy))
        {
            Toggle(_objectsToDeactivateWhenThisIsActivated, false);
            _deactivated = true;
            return true;
        }

        if (_deactivated) Toggle(_objectsToDeactivateWhenThisIsActivated, true);

        return true;
    }

    /// <summary>
    /// The hologram is hidden first, while IsUnlocked is still false, because ToggleHologram does
    /// nothing once the piece is unlocked. _unlockablesToActivate objects are only marked unlocked,
    /// not activated. _unlockablesToDeactivate entries lock their type in the progression manager.
    /// fromSave skips the graph rescan and the unlock event, while showNotifications controls the
    /// reward notice on its own.
    /// </summary>
    [Button]
    public bool Unlock(bool showNotifications = true, bool fromSave = false)
    {
        //Если лочим / анлочим - по-любому должен убираться hologram
        ToggleHologram(false);

        //Включаем визуалы
        Toggle(_visualsToActivate, true);

        //Включаем коллайдеры
        Toggle(_collidersToActivate, true);

        //Включаем Unlockable'ы
        Toggle(_unlockablesToActivate, true, false);

        // Rescans only the areas of the colliders this unlock turns off, so paths can pass
        // through them; skipped when restoring from a save. Their bounds are read before they or
        // their objects are turned off, as a turned-off collider has empty bounds; the queued
        // graph update runs after this frame's changes.
        if (_updateAstarGraph && !fromSave)
            UpdateAstarGraph(_collidersToDeactivate);

        //Выключаем визуалы
        Toggle(_visualsToDeactivate, false);

        //Выключаем коллайдеры
        Toggle(_collidersToDeactivate, false);

        //Выключаем Unlockable'ы
        Toggle(_unlockablesToDeactivate, false, false);

        IsUnlocked = true;
        // The sibling IUnlockable, if found in Initialize, mirrors the new state.
        if (_unlockable != null)
            _unlockable.IsUnlocked = IsUnlocked;

        // IsUnlocked was just set, so these objects are hidden whether or not ToggleHologram had
        // hidden them earlier.
        if (IsUnlocked)
            Toggle(_objectsToDeactivateWhenThisIsActivated, false);

        if (showNotifications) ShowRewardNotification();

        ApplyStat(_unlockActionStat);

        if (!fromSave)
            _actionOnUnlock?.Invoke();

        return true;
    }

    /// <summary>
    /// Also marks _unlockablesToActivate objects locked. It leaves the hologram,
    /// _objectsToDeactivateWhenThisIsActivated and _unlockablesToDeactivate as they are, and it
    /// shows no notice and records no stat.
    /// </summary>
    [Button]
    public bool Lock()
    {
        //Выключаем визуалы
        Toggle(_visualsToActivate, false);

        //Выключаем коллайдеры
        Toggle(_collidersToActivate, false);

        //Выключаем Unlockable'ы
        Toggle(_unlockablesToActivate, false, false);

        //Включаем визуалы
        Toggle(_visualsToDeactivate, true);

        //Включаем коллайдеры
        Toggle(_collidersToDeactivate, true);

        IsUnlocked = false;
        if (_unlockable != null)
            _unlockable.IsUnlocked = IsUnlocked;

        _actionOnLock?.Invoke();

        return true;
    }

    /// <summary>
    /// Dispatches on each entry's run-time type. A GameObject is set active only when toggleVisuals
    /// is true, but its IUnlockable always receives the state. A Collider entry switches every
    /// Collider on its GameObject. An Unlockable entry unlocks or locks its UnlockType in the
    /// progression manager.
    /// </summary>
    private void Toggle<T>(List<T> list, bool state, bool toggleVisuals = true)
    {
        if (list == null || list.Count <= 0) return;

        foreach (T box in list)
        {
            if (box is GameObject obj)
            {
                // A plain null entry matches no branch and is passed over. A destroyed object
                // passes the type test but equals null under Unity's comparison, and this return
                // skips the remaining entries.
                if (obj == null) return;
                if (toggleVisuals) obj.SetActive(state);
                if (obj.TryGetComponent(out IUnlockable unlockable))
                {
                    unlockable.IsUnlocked = state;
                }
            }
            else if (box is Collider collider)
            {
                if (collider == null) return;
                foreach(var coll in collider.gameObject.GetComponents<Collider>())
                {
                    coll.enabled = state;
                }
                if (collider.TryGetComponent(out IUnlockable colliderUnlockable))
                {
                    colliderUnlockable.IsUnlocked = state;
                }
            }
            else if (box is Unlockable unl)
            {
                if (unl == null) return;
                // Without a progression manager the loop stops at the first Unlockable entry.
                if (_progressionManager == null) return;
                if (state)
                {
                    _progressionManager.UnlockUpgrade(unl.UnlockType);
                }
                else
                {
                    _progressionManager.LockUpgrade(unl.UnlockType);
                }
            }
        }
    }

    private void ShowRewardNotification()
    {
        if (!_showRewardNotification) return;

        if (_notificationsSystem == null) return;

        ((IPlayAudio)this).PlayAudio(_audioPlayer, _audioSource, _audioStorage);

        // The translation key combines UnlocksPrefix with the enum name of UnlockType. The sound
        // above plays just before the text is sent.
        var text = TranslationKeys.GetTranslation(TranslationKeys.UnlocksPrefix, UnlockType.ToString());
        _notificationsSystem.SendNotificationReward(text);
    }

    private void ApplyStat(ActionStat stat)
    {
        if (_statsManager == null) return;

        if (stat == null) return;

        _statsManager.AddStat(stat);
    }

    private void UpdateAstarGraph(List<Collider> colliders)
    {
        if (colliders == null || colliders.Count <= 0) return;

        // Queues one A* graph update per listed collider, over that collider's world bounds.
        foreach(var c in colliders)
        {
            AstarPath.active.UpdateGraphs(c.bounds);
        }
    }

    /// <summary>
    /// Returns true only when no reason was added, and a missing manager lets its check pass. The
    /// reputation check applies only when the held item is an upgrade module of this same
    /// UnlockType; with AvailableFromLevel 3 and reputation level 2 it adds
    /// IncorrectReputationLevel. Both unlock checks add NotUnlocked, which the HashSet keeps once.
    /// </summary>
    public bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null, ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        failureReasons = new();

        if (_checkReputationLevel && _reputationManager != null
            && itemInHand != null && itemInHand.TryGetServiceLocatorComponent<UpgradeModuleForMachine>(out var upgrade, true, true)
            && upgrade.UnlockType == _unlockType && AvailableFromLevel > _reputationManager.ReputationLevel)
        {
            failureReasons.Add(FailureReason.IncorrectReputationLevel);
        }

        if (_isAdditionalUnlockable && _progressionManager != null && !_progressionManager.IsUnlocked(_unlockType))
        {
            failureReasons.Add(FailureReason.NotUnlocked);
        }

        if (_requireAdditionalUnlock && _requiredUnlockType != UnlockType.None
            && _progressionManager != null && !_progressionManager.IsUnlocked(_requiredUnlockType))
        {
            failureReasons.Add(FailureReason.NotUnlocked);
        }

        return failureReasons.Count == 0;
    }
}
