/*
 * Awards this reward by finding the scene machine whose item data matches the configured asset and
 * adding a fixed damage amount to each of that machine's maintenance elements. Two padlock lists
 * gate the award, and any missing service or machine ends the coroutine with no effect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Reward Machine Damage", menuName = "ScriptableObjects/Quests/Rewards/Machine Damage")]
public class QuestRewardMachineDamage : AQuestReward
{
    [SerializeField] private ItemData _machineItemData;
    [SerializeField] private float _damage;
    [SerializeField] private PadlockList _padlocks;
    [SerializeField] private PadlockList _reversedPadlocks;

    public override IEnumerator AwardPlayer()
    {
        // Any locked padlock in this list blocks the reward.
        if (_padlocks.IsAnyPadlockLocked())
        {
            yield break;
        }

        // The reversed list works the other way: when it has entries, at least one must be locked
        // or nothing happens; an empty list adds no condition.
        if (_reversedPadlocks.Padlocks.Count > 0 && _reversedPadlocks.IsAnyPadlockLocked() == false)
        {
            yield break;
        }

        if (SceneServiceLocator.Instance == null)
        {
            yield break;
        }

        if (!SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out MachinesManager machinesManager))
        {
            yield break;
        }

        if (machinesManager.Machines == null || machinesManager.Machines.Count <= 0)
        {
            yield break;
        }

        MachineData machineData;
        // Machines with a null Machine are skipped, and the first machine whose item data is the
        // same asset wins.
        machineData = machinesManager.Machines.FirstOrDefault((machineData) => machineData.Machine?.GetItemData() == _machineItemData);
        if (machineData == null)
        {
            yield break;
        }
        ServiceLocator locator = machineData.Machine.MyServiceLocator;

        if (!locator.TryGetServiceLocatorComponent(out MaintenanceController maintenanceController))
        {
            yield break;
        }

        foreach (MaintenanceElement maintenanceElement in maintenanceController.MaintenanceElements)
        {
            maintenanceElement.IncreaseDamage(_damage);
        }

        yield break;
    }
}
