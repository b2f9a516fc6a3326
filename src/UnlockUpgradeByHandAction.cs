/*
 * Unlocks upgrades when an item is used on an unlockable, and previews the matching upgrade as a
 * hologram. OnStart and OnStop use the references cached by Available. From the caller's
 * IUpgradeable and the item's upgrade module, they find the child Unlockable with the same unlock
 * type and turn its hologram on or off. Perform unlocks either the configured unlock types or the
 * target's own type, then refreshes the info text and runs the base action.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnlockUpgradeByHandAction : BaseAction
{
    [Space(10)]
    [SerializeField]
    private List<UnlockType> _unlockTypes = new List<UnlockType>();
    [SerializeField]
    private PopupType _popupToShow;

    [SerializeField]
    private TweenAnimationsContainer _tweenAnimationsContainer;

    [ServiceLocatorComponent]
    private ProgressionManager _progressionManager;

    private ServiceLocator _playerServiceLocator;
    private ServiceLocator _interactionItem;
    private ServiceLocator _caller;

    /// <summary>
    /// Set when ToggleHologram(true) reports the preview as shown. While it is set, a second
    /// OnStart is blocked and the cached references stay fixed until OnStop clears it.
    /// </summary>
    private bool _isHologramVisible;

    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
    {
        // The base rules are checked first, and only calls that pass them update the cache.
        if (!base.Available(playerServiceLocator, interactionItem, caller))
        {
            return false;
        }

        // The latest values are kept while no hologram is shown, so OnStop hides the same
        // preview that OnStart showed.
        if (!_isHologramVisible)
        {
            _playerServiceLocator = playerServiceLocator;
            _interactionItem = interactionItem;
            _caller = caller;
        }

        return true;
    }

    public override void OnStart()
    {
        if (_caller == null)
        {
            return;
        }

        if(_interactionItem == null)
        {
            return;
        }

        if (_isHologramVisible)
        {
            return;
        }

        // The caller's IUpgradeable is read with the plain TryGetComponent, not with the
        // service-locator lookup used for the item.
        if(!_caller.TryGetComponent<IUpgradeable>(out IUpgradeable upgradeable))
        {
            return;
        }

        if (!_interactionItem.TryGetServiceLocatorComponent(out UpgradeModuleForMachine upgradeModuleForMachine, true, false))
        {
            return;
        }

        // Inactive children are included, so an Unlockable on a disabled object can still be
        // previewed.
        List<Unlockable> unlockables = upgradeable.MyServiceLocator.GetComponentsInChildren<Unlockable>(true).ToList();

        if(unlockables == null || unlockables.Count <= 0)
        {
            return;
        }

        // Only the first Unlockable whose type matches the module's type is toggled. For example,
        // if two children match, only the first one found shows the hologram.
        var unlockable = unlockables.FirstOrDefault(unlockable => unlockable.UnlockType == upgradeModuleForMachine.UnlockType);

        if(unlockable == null)
        {
            return;
        }

        // The flag follows the value that ToggleHologram returns, so if the toggle returns false,
        // the flag stays false and a later OnStart may try again.
        _isHologramVisible = unlockable.ToggleHologram(true);
    }

    public override void OnStop()
    {
        if (_caller == null)
        {
            return;
        }

        if (_interactionItem == null)
        {
            return;
        }

        if(!_isHologramVisible)
        {
            return;
        }

        if (!_caller.TryGetComponent<IUpgradeable>(out IUpgradeable upgradeable))
        {
            return;
        }

        if (!_interactionItem.TryGetServiceLocatorComponent(out UpgradeModuleForMachine upgradeModuleForMachine, true, false))
        {
            return;
        }

        List<Unlockable> unlockables = upgradeable.MyServiceLocator.GetComponentsInChildren<Unlockable>(true).ToList();

        if (unlockables == null || unlockables.Count <= 0)
        {
            return;
        }

        var unlockable = unlockables.FirstOrDefault(unlockable => unlockable.UnlockType == upgradeModuleForMachine.UnlockType);

        if (unlockable == null)
        {
            return;
        }

        // The result is inverted: when ToggleHologram(false) returns true, the flag is cleared,
        // and when it returns false, the hologram is still treated as visible.
        _isHologramVisible = !unlockable.ToggleHologram(false);
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
    {
        if(_progressionManager == null)
        {
            return;
        }

        if (!itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out Unlockable unlockable, true, true))
        {
            return;
        }

        // An empty-hand item counts as holding nothing, so an empty hand unlocks nothing.
        if (!itemInHand.TryGetServiceLocatorComponent(out ItemDataContainer itemInHandData, true, true) || (itemInHandData.ItemData != null && itemInHandData.ItemData is EmptyHand))
        {
            return;
        }

        // Configured types take priority over the target's own type, and None entries are skipped.
        // For example, the list [None, X] unlocks only X, and an empty list falls back to the
        // Unlockable's own type.
        if (_unlockTypes != null && _unlockTypes.Count > 0)
        {
            foreach (var unlockType in _unlockTypes)
            {
                if (unlockType != UnlockType.None)
                {
                    _progressionManager.UnlockUpgrade(unlockType, true, false);
                }
            }
        }
        else
        {
            if (unlockable.UnlockType != UnlockType.None)
            {
                _progressionManager.UnlockUpgrade(unlockable.UnlockType, true, false);
            }
        }

        if (itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out ShowAdditionalInfo showAdditionalInfo, true, false))
        {
            showAdditionalInfo.UpdateText();
        }

        base.Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand);
    }
}
