using System.Collections.Generic;
using System.Linq;
using ObbeRelLogger;
using UnityEngine;
using LogType = ObbeRelLogger.LogType;

/// <summary>
/// Class for managing progression. Has methods to unlock and lock upgrades and updates objects appropriately upon doing so, as well as
/// working with levels.
/// </summary>
public class ProgressionManager : MonoBehaviour, IServiceLocatorComponent, ISaveable<SaveData>, ILogger
{
    [field: ServiceLocatorComponent(true, false)] public Logger Logger { get; set; }

    /// <summary>
    /// If true, the Manager will lock/unlock all upgrades of the same type and not just the first one found
    /// </summary>
    [SerializeField] [Tooltip("If true, the Manager will lock/unlock all upgrades of the same type and not just the first one found")] private bool _forMultipleUnlockablesOfTheSameType = true;
    
    [ServiceLocatorComponent(true, false)] protected ReputationManager _reputationManager;
    [ServiceLocatorComponent(true, false)] protected ShopManager _shopManager;
    [ServiceLocatorComponent(true, false)] protected MachinesManager _machinesManager;
    [ServiceLocatorComponent(true, false)] protected StatsManager _statsManager;
    // Scriptable action stat, to register what upgrades player has
    [SerializeField] private ActionStat _upgradeStat;
    // Audio
    [SerializeField] private AudioPlayer _audioPlayer;
    [SerializeField] private AudioStorage _audioStorage;
    [SerializeField] private AudioSource _audioSource;

    private List<Unlockable> _unlockableObjects = new List<Unlockable>();
    private HashSet<UnlockType> _unlockedUpgrades = new HashSet<UnlockType>();

    public ServiceLocator MyServiceLocator { get; set; }

    private void Awake()
    {
        ((ILogger)this).TryRegisterLogger();
        
        // All unlockable objects
        _unlockableObjects = FindObjectsByType<Unlockable>(FindObjectsSortMode.None).ToList();
        
        // With no Unlockable in the scene, nothing is locked and neither level-up handler is
        // subscribed.
        if (_unlockableObjects is null || _unlockableObjects.Count <= 0) return;
        
        // Firstly, all object are being locked
        LockAll();
        
        // Method for experienced players.
        UnlockUpgrades();
        
        // Without a reputation manager, level-ups never unlock anything, though
        // UnlockProgressForReputation can still be called with an explicit level.
        if (_reputationManager == null) return;
        _reputationManager.OnLevelUp += UnlockProgressForReputation;
        _reputationManager.OnLevelUp += UnlockProgressForLevel;
    }
    
    /// <summary>
    /// This method unlock object base on the reputation level.
    /// </summary>
    /// <param name="level">Level</param>
    public void UnlockProgressForReputation(int level = -1)
    {
        // A negative level means the current reputation level is used. For example, level 3
        // unlocks every matching object whose AvailableFromLevel is 0 to 3.
        if (_unlockableObjects is null || _unlockableObjects.Count <= 0) return;
        // Manager must use reputation manager or a passed variable
        if (!_reputationManager && level < 0) return;
        // Take local variable
        int reputationLevel = level < 0 ? _reputationManager.ReputationLevel : level;
        // All objects with the required level are being unlocked
        foreach (Unlockable unlockable in _unlockableObjects.Where(unlockable => unlockable.AvailableFromLevel <= reputationLevel && (unlockable.UnlockType == UnlockType.None || unlockable.UnlockByReputation)))
        {
            // The query admits objects that have no upgrade type or that are flagged
            // UnlockByReputation. Objects that are already unlocked are skipped, so each one
            // unlocks only once here.
            if (unlockable.IsUnlocked == false)
            {
                // NOT_EXIST is never added to the set, so objects gated only by level do not
                // appear in the saved unlocks.
                if (unlockable.UnlockType != UnlockType.None) _unlockedUpgrades.Add(unlockable.UnlockType);
                unlockable.Unlock();
            }
        }

        PlayOptionalAnimation();
        RefreshMachines();
        
        // Debug logging
        Logger?.Log(LogType.Message, "Progression Manager", this, $"Unlocked {_unlockableObjects.Count} objects for level: {reputationLevel}", _unlockedUpgrades.Aggregate("Unlocked upgrades:", (current, unlockedUpgrade) => current + unlockedUpgrade + "\n"));
    }

    /// <summary>
    /// This method unlocks upgrades. Receives the type of upgrade to unlock.
    /// </summary>
    /// <param name="unlockType">Type of upgrade to unlock</param>
    public void UnlockUpgrade(UnlockType unlockType, bool showNotification = true, bool fromSave = false)
    {
        if (_unlockableObjects is null || _unlockableObjects.Count <= 0) return;

        // With the flag on, the loop runs again even for a recorded type, so it can reach the next
        // locked object of that type.
        if (!_forMultipleUnlockablesOfTheSameType && _unlockedUpgrades.Contains(unlockType)) return;
        
        // Same type upgrade is being unlocked
        foreach (var unlockable in _unlockableObjects)
        {
            if (unlockable.UnlockType == unlockType)
            {
                // An object already unlocked in the scene is only recorded. It gets no stat and no
                // machine refresh.
                if (unlockable.IsUnlocked)
                {
                    _unlockedUpgrades.Add(unlockType);
                    // If upgrade has been unlocked in editor, we just placed it into container. 
                }
                else
                {
                    unlockable.Unlock(showNotification, fromSave);

                    // The stat is recorded only for objects this call actually unlocks.
                    UpgradeTypeStatData statData = new(unlockType);
                    _statsManager.AddStat(_upgradeStat, statData);
                    _unlockedUpgrades.Add(unlockType);
                    
                    Logger?.Log(LogType.Message, "Progression Manager", this, $"Unlocked upgrade: {unlockType}");
                    TryRefreshMachines(unlockType);
                    // The loop stops after the first locked object of this type, so each call
                    // unlocks at most one more object.
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// This method locks upgrades. Receives the type of upgrade to lock.
    /// </summary>
    /// <param name="unlockType">Type of upgrade to lock</param>
    public void LockUpgrade(UnlockType unlockType)
    {
        if (_unlockableObjects is null || _unlockableObjects.Count <= 0) return;
        
        // Unlike unlocking, this loop does not stop early. Every unlocked object of the type is
        // locked.
        if (!_forMultipleUnlockablesOfTheSameType && !_unlockedUpgrades.Contains(unlockType)) return;
        
        // Same type upgrade is being locked
        foreach (var unlockable in _unlockableObjects)
        {
            if (unlockable.UnlockType == unlockType)
            {
                // To lock, object must be unlocked, of course ...
                if (unlockable.IsUnlocked)
                {
                    unlockable.Lock();
                    _unlockedUpgrades.Remove(unlockType);
                    
                    Logger?.Log(LogType.Message, "Progression Manager", this, $"Locked upgrade: {unlockType}");
                    TryRefreshMachines(unlockType);
                }
            }
        }
    }

    public bool TryGetUnlockable(UnlockType unlockType, out Unlockable unlockable)
    {
        unlockable = null;
        
        if (_unlockableObjects is null || _unlockableObjects.Count <= 0) return false;

        // Only the first object of the type is returned, even when several share it.
        unlockable = _unlockableObjects.FirstOrDefault(u => u.UnlockType == unlockType);

        return unlockable != null;
    }
    
    /// <summary>
    /// Unlocks upgrades based on the passed collection, one UnlockUpgrade for each entry.
    /// </summary>
    public void UnlockUpgrades(ICollection<UnlockType> unlockTypes, bool showNotifications = true, bool fromSave = false)
    {
        if (unlockTypes is null || unlockTypes.Count <= 0) return;
        
        foreach (UnlockType unlockType in unlockTypes)
        {
            UnlockUpgrade(unlockType, showNotifications, fromSave);
        }
    }
    
    public void LockUpgrades(HashSet<UnlockType> unlockTypes)
    {
        if (unlockTypes is null || unlockTypes.Count <= 0) return;
        
        foreach (UnlockType unlockType in unlockTypes)
        {
            LockUpgrade(unlockType);
        }
    }

    /// <summary>
    /// Unlocks all upgrades from the inner container. That container fills from the editor before runtime. Also this method in the beginning has to lock all unlockable objects
    /// because all of them are available when scene is being loaded.
    /// </summary>
    private void UnlockUpgrades()
    {
        if (_unlockableObjects is null || _unlockableObjects.Count <= 0) return;
        // Awake runs this after LockAll. It re-unlocks every object whose type is already in the
        // set. An empty set returns before machines are refreshed.
        if (_unlockedUpgrades is null || _unlockedUpgrades.Count <= 0) return;
        
        foreach (var upgradeType in _unlockedUpgrades)
        {
            // Same type upgrade is being unlocked
            foreach (var unlockable in _unlockableObjects)
            {
                if (unlockable.UnlockType == upgradeType)
                {
                    if (unlockable.IsUnlocked == false)
                    {
                        unlockable.Unlock();
                    }
                }
            }
        }

        RefreshMachines();
        
        // Debug logging
        Logger?.Log(LogType.Message, "Progression Manager", this, $"Unlocked {_unlockedUpgrades.Count} upgrades", _unlockedUpgrades.Aggregate("Unlocked upgrades:", (current, unlockedUpgrade) => current + unlockedUpgrade + "\n"));
    }
    
    /// <summary>
    /// Locks all unlockable objects.
    /// </summary>
    private void LockAll()
    {
        if (_unlockableObjects is null || _unlockableObjects.Count <= 0) return;
        
        foreach (Unlockable unlockable in _unlockableObjects)
        {
            // In the current implementation we must lock all objects at the beginning
            unlockable.Lock();
        }

        RefreshMachines();
        
        // Debug logging
        Logger?.Log(LogType.Message, "Progression Manager", this, $"Locked all objects", _unlockableObjects.Aggregate("Locked objects:", (current, unlockable) => current + unlockable.UnlockType + "\n"));
    }
    
    /// <summary>
    /// Unlocks all unlockable objects.
    /// </summary>
    public void UnlockAll(bool showNotifications = true)
    {
        if (_unlockableObjects is null || _unlockableObjects.Count <= 0) return;
        
        foreach (Unlockable unlockable in _unlockableObjects)
        {
            // Unlike the reputation path, this records every type, including NOT_EXIST.
            _unlockedUpgrades.Add(unlockable.UnlockType);
            unlockable.Unlock(showNotifications);
        }

        RefreshMachines();
        
        // Debug logging
        Logger?.Log(LogType.Message, "Progression Manager", this, $"Unlocked all objects", _unlockableObjects.Aggregate("Unlocked objects:", (current, unlockable) => current + unlockable.UnlockType + "\n"));
    }
    
    /// <summary>
    /// Hook for optional feedback after unlocking. Currently does nothing.
    /// </summary>
    private void PlayOptionalAnimation()
    {
    }
    
    /// <summary>
    /// Plays audio. Has default behaviour, but virtual for easy class inheritance.
    /// </summary>
    protected virtual void PlayAudio()
    {
        // Separated logic for safe code
        if (_audioPlayer == null || _audioSource == null || _audioStorage == null || _audioStorage.AudioDatabase == null) return;
        
        // Getting audioEvent
        var audioEvent = _audioStorage.GetRandomAudioEventVariant();
        
        // Playing audio with custom effect
        _audioPlayer.PlayEvent(audioEvent, _audioSource);
    }

    /// <summary>
    /// Method for check if upgrade/object by type is already unlocked.
    /// </summary>
    /// <param name="unlockType">Type of upgrade</param>
    public bool IsUnlocked(UnlockType unlockType)
    {
        return _unlockedUpgrades.Contains(unlockType);
    }

    protected void Destroy()
    {
        if (_reputationManager == null) return;
        _reputationManager.OnLevelUp -= UnlockProgressForReputation;
        _reputationManager.OnLevelUp -= UnlockProgressForLevel;
    }

    private void OnDestroy()
    {
        Destroy();
    }
    
    private void UnlockProgressForLevel(int level)
    {
        // The shop is rebuilt so that reveal state and sort order reflect the new level.
        RefreshShop();
        RefreshMachines();
    }

    private void RefreshShop()
    {
        if (_shopManager == null)
        {
            // The service locator is the fallback when the injected reference is null.
            MyServiceLocator.TryGetServiceLocatorComponent(out _shopManager);
        }
            
        // The rebuild always uses the All filter with no name filter, so the current type and text
        // filters are dropped.
        _shopManager?.InitializeShop(ItemShopType.All);
    }
    
    private bool TryRefreshMachines(UnlockType unlockType)
    {
        if (_machinesManager == null)
        {
            MyServiceLocator.TryGetServiceLocatorComponent(out _machinesManager);
        }
            
        if (_machinesManager == null) return false;

        // Returns false when no machine maps to this type.
        if (!_machinesManager.TryGetMachinesByUnlockType(unlockType, out List<Machine> machines)) return false;

        foreach (Machine machine in machines)
        {
            if (machine != null)
            {
                machine.RefreshAfterUpgrade();
            }
             
        }
        
        return true;
    }
    
    private void RefreshMachines()
    {
        if (_machinesManager == null)
        {
            MyServiceLocator.TryGetServiceLocatorComponent(out _machinesManager);
        }
            
        if (_machinesManager == null) return;

        if (!_machinesManager.TryGetAllMachines(out List<MachineData> machines)) return;

        foreach (MachineData machine in machines)
        {
            machine.Machine.RefreshAfterUpgrade();
        }
        // Each machine refreshes first, then the manager refreshes once.
        _machinesManager.Refresh();
    }

   public SaveData CollectData(SaveData data)
   {
        // One entry for each unlocked object of a recorded type, so a type unlocked on several
        // objects is saved as often. The list is new, so later unlocks do not change the data.
        data.ProgressionUnlocks = _unlockableObjects.Where(unlockable => unlockable.IsUnlocked && _unlockedUpgrades.Contains(unlockable.UnlockType))
            .Select(unlockable => unlockable.UnlockType).ToList();

        return data;
   }

   public void Initialize(SaveData save)
   {
       if (save is null) return;
       
       // Saved types unlock with notifications off and fromSave set. Each entry goes through
       // UnlockUpgrade, which unlocks one further locked object, so a type saved twice unlocks two.
       UnlockUpgrades(save.ProgressionUnlocks, false, true);
       _machinesManager.Refresh();
       
       // The A* Pathfinding graph is rescanned so paths account for the restored unlock state.
       AstarPath.active.Scan();
   }
}
