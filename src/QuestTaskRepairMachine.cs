/*
 * A quest task that completes when the maintenance controller of a configured machine reports the
 * machine fully repaired. The parameterless Initialize finds the scene's MachinesManager and
 * starts a coroutine on it. That coroutine waits until the end of the frame, then finds the
 * machine whose item data matches and takes its MaintenanceController. CompareActionStatData
 * accepts only stats from that controller, and TryCompleteTask marks the task completed once the
 * controller is fully repaired. Only the completion flag is saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "QuestTask Repair Machine", menuName = "ScriptableObjects/Quests/Tasks/Repair Machine")]
public class QuestTaskRepairMachine : AQuestTask
{
    private int _amount = 1;
    [SerializeField] private ItemData _machineItemData;
    private bool _showCounter = false;

    private MachinesManager _machinesManager;
    private MaintenanceController _maintenanceController;

    private bool _complete;
    private int _count;

    public override void ForceCompleteTask()
    {
        _complete = true;
        _count = _amount;

        InvokeOnTaskProgress();

        base.ForceCompleteTask();
    }

    public override bool TryCompleteTask(ActionStat actionStat = null)
    {
        if (actionStat == null) return false;

        if (actionStat.Guid == _usedActionStat.Guid)
        {
            if (!CompareActionStatData(actionStat.Data)) return false;

            if (_complete)
            {
                ClearOnTaskProgress();

                IsCompleted = true;
            }
        }

        return IsCompleted;
    }

    public override void Initialize()
    {
        SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out _machinesManager);
        if (_machinesManager == null) return;

        // The coroutine runs on the manager because a ScriptableObject is not a MonoBehaviour and
        // cannot start coroutines itself.
        _machinesManager.StartCoroutine(DelayInitialize());
    }

    private IEnumerator DelayInitialize()
    {
        // The lookup runs only after the end of the current frame, so until then
        // _maintenanceController stays null and CompareActionStatData rejects every stat.
        yield return new WaitForEndOfFrame();

        var machines = _machinesManager.Machines;
        if (machines == null || machines.Count <= 0) yield break;

        TryGetMaintenanceController();
    }

    public override bool CompareActionStatData(AActionStatData data = null)
    {
        if (data is not MaintenanceControllerStatData maintenanceControllerData) return false;

        // A stat carrying a null controller passes this test while no controller has been found,
        // and the null check below then rejects it.
        if (maintenanceControllerData.Controller != _maintenanceController) return false;

        if (_maintenanceController == null) return false;

        // The count rises on each report, but completion follows FullyRepaired alone: three
        // partial repairs give a count of 3 yet leave the task open.
        _count++;
        _complete = _maintenanceController.FullyRepaired;

        InvokeOnTaskProgress();

        return _complete;
    }

    private bool TryGetMaintenanceController()
    {
        // The first machine whose item data equals _machineItemData is used, and entries with no
        // machine are skipped by the null-conditional.
        var machine = _machinesManager.Machines.FirstOrDefault
        (machineData =>
            machineData.Machine?.GetItemData() == _machineItemData
        )?.Machine;

        if (machine == null) return false;

        machine.MyServiceLocator.TryGetServiceLocatorComponent(out _maintenanceController);

        return _maintenanceController != null;
    }

    public override void Initialize(ASaveQuestTask saveQuestTask)
    {
        _complete = ((SaveQuestTaskBoolValue)saveQuestTask).Value;
        IsCompleted = _complete;
    }

    public override string GetCounter()
    {
        if (!_showCounter) return "";
        return $"({_count}/{_amount})";
    }

    public override ASaveQuestTask GetQuestTaskSaveData()
    {
        return new SaveQuestTaskBoolValue(_complete);
    }
}
