/*
 * Points a quest at the nearest loosened maintenance bolt on one configured machine. FindObject
 * pulls managers from the scene service locator and picks the first machine whose item data
 * matches _machineItemData. It then reads that machine's MaintenanceController and keeps only
 * active bolts whose value is above their minimum. These bolts are ordered by squared distance to
 * the local player, and the closest one is returned together with its own service locator.
 */
using UnityEngine;
using System.Linq;

[CreateAssetMenu(fileName = "Closest Bolt to repair", menuName = "ScriptableObjects/Quests/Target Finders/Bolt")]
public class QuestTargetFinderClosestBoltToRepair : AQuestTargetFinder
{
	[SerializeField] private ItemData _machineItemData;

	private MachinesManager   _machinesManager;
	private MaintenanceController _maintenanceController;
	private PlayerManager _playerManager;
	private QuestManager _questManager;

	public override Transform FindObject(ServiceLocator sceneServiceLocator, out ServiceLocator targetServiceLocator)
	{
		targetServiceLocator = default;

		if (!sceneServiceLocator.TryGetServiceLocatorComponent<ItemsManager>(out ItemsManager itemsManager, false, true))
		{
			return null;
		}

		if (!sceneServiceLocator.TryGetServiceLocatorComponent<PlayerManager>(out PlayerManager playerManager, false, true))
		{
			return null;
		}

		// When there is no local player yet, the quest and player managers are cached and no
		// target is returned.
		if (playerManager.LocalPlayer == null)
		{
			if (!sceneServiceLocator.TryGetServiceLocatorComponent<QuestManager>(out QuestManager questManager, false, true))
			{
				return null;
			}
			_questManager = questManager;
			_playerManager = playerManager;
			return null;
		}

		sceneServiceLocator.TryGetServiceLocatorComponent<MachinesManager>(out _machinesManager, false, true);
		if (_machinesManager == null)
		{
			return null;
		}

		var diecutterMachine = _machinesManager.Machines.FirstOrDefault(machineData => machineData.Machine.GetItemData() == _machineItemData)?.Machine;

		if (diecutterMachine == null)
		{
			return null;
		}

		diecutterMachine.MyServiceLocator.TryGetServiceLocatorComponent<MaintenanceController>(out _maintenanceController, false, true);
		if (_maintenanceController == null)
		{
			return null;
		}

		// ToList snapshots the filtered bolts, but OrderBy is deferred, so Count and each First
		// call sort again against the player's position at that moment.
		var maintenanceBolts = _maintenanceController.MaintenanceElements
			.Where((bolt) => { return bolt.Value.Value > bolt.Value.MinValue && bolt.gameObject.activeInHierarchy; })
			.ToList()
			.OrderBy(bolt => SortCondition(bolt.gameObject.transform));

		if (maintenanceBolts.Count() == 0)
		{
			return null;
		}
		targetServiceLocator = maintenanceBolts.First().MyServiceLocator;

		return maintenanceBolts.First().transform;

		// Squared distance gives the same order as true distance without a square root; for
		// example, offsets of 3 and 4 compare as 9 and 16.
		float SortCondition(Transform item)
		{
			return Vector3.SqrMagnitude(playerManager.LocalPlayer.transform.position - item.position);
		}
	}
}
