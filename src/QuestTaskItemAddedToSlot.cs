/*
 * Quest task completed when a matching stat reports the configured item being placed in a slot;
 * the added flag is saved and, on load, also sets IsCompleted.
 */
using UnityEngine;

/// <summary>
/// The quest task that checks if an item is added to a slot on the pot.
/// </summary>
[CreateAssetMenu(fileName = "QuestTask ItemAddedToSlot", menuName = "ScriptableObjects/Quests/Tasks/Item Added To Slot")]
public class QuestTaskItemAddedToSlot : AQuestTask
{
    [SerializeField] private ItemData _itemData = null;

    private bool _itemAddedToSlot = false;

    public override bool TryCompleteTask(ActionStat actionStat = null)
    {
        // Once the item has been added, every later call returns true without inspecting the stat.
        if (_itemAddedToSlot)
            return true;

        if (actionStat && actionStat.Guid == _usedActionStat.Guid)
        {
            // Compares the slot's item Guid with the configured item's Guid.
            if ((actionStat.Data as ItemSlotChangedStatData).ItemDataGuid == _itemData.Guid)
            {
                _itemAddedToSlot = true;
                InvokeOnTaskProgress();
            }
        }

        if (_itemAddedToSlot)
        {
            ClearOnTaskProgress();
            IsCompleted = true;
        }

        return IsCompleted;
    }

    public override void Initialize(ASaveQuestTask saveQuestTask)
    {
        _itemAddedToSlot = (saveQuestTask as SaveQuestTaskBoolValue).Value;
        IsCompleted = _itemAddedToSlot;
    }

    public override ASaveQuestTask GetQuestTaskSaveData()
    {
        return new SaveQuestTaskBoolValue(_itemAddedToSlot);
    }
}
