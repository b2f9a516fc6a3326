/*
 * A quest task that counts placements of an item on a given machine's spot and completes once the
 * count reaches the configured amount. CompareActionStatData only checks the machine and, when one
 * is set, the item. TryCompleteTask does the counting and the completion. Only the count is saved,
 * and completion is worked out from it again on load.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "QuestTask Put item on Machine spot",
    menuName = "ScriptableObjects/Quests/Tasks/Put item on Machine spot")]
public class QuestTaskPutItemOnMachineSpot : AQuestTask
{
    [SerializeField] private ItemData _itemData;
    [SerializeField] private ItemData _machineData;

    [SerializeField] private int _putAmount;
    [SerializeField] private bool _showCounter = false;

    private int _putingCount = 0;

    public override void ForceCompleteTask()
    {
        _putingCount = _putAmount;

        InvokeOnTaskProgress();

        base.ForceCompleteTask();
    }

    public override bool TryCompleteTask(ActionStat actionStat = null)
    {
        if (actionStat == null) return false;

        if (actionStat.Guid == _usedActionStat.Guid)
        {
            if (!CompareActionStatData(actionStat.Data)) return false;

            // Counting happens here rather than in CompareActionStatData, so only stats under the
            // used Guid add to it: with a _putAmount of 2, the second placement completes the
            // task.
            _putingCount++;

            InvokeOnTaskProgress();
            
            if (_putingCount >= _putAmount)
            {
                ClearOnTaskProgress();
                
                IsCompleted = true;
            }
        }
        return IsCompleted;
    }

    public override bool CompareActionStatData(AActionStatData data = null)
    {
        if (data is not ItemDataOnMachineDataStatData putToMachineSpotData) return false;

        // A null _itemData accepts any item placed on the machine, but the machine must match in
        // every case.
        if (_itemData != null && putToMachineSpotData.ItemDataGuid != _itemData.Guid) return false;
        if (putToMachineSpotData.MachineDataGuid != _machineData.Guid) return false;

        return true;
    }

    public override string GetCounter()
    {
        if (!_showCounter) return "";
        return $"({_putingCount}/{_putAmount})";
    }

    public override void Initialize(ASaveQuestTask saveQuestTask)
    {
        _putingCount = ((SaveQuestTaskIntValue)saveQuestTask).Value;
        // A saved count of 2 against a _putAmount of 2 restores the task as completed.
        if (_putingCount >= _putAmount) IsCompleted = true;
    }

    public override ASaveQuestTask GetQuestTaskSaveData()
    {
        return new SaveQuestTaskIntValue(_putingCount);
    }
}
