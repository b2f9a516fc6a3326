/*
 * Quest task completed either when a stat reports the configured item, or at initialization when
 * the option is set and the container found in the scene is an empty Pot. Both paths set
 * _complete. TryCompleteTask turns it into IsCompleted for matching stats, while the
 * empty-container path goes through ForceCompleteTask. Only the boolean flag is saved.
 */
using UnityEngine;

/// <summary>
/// The quest task that checks if a container is empty or a container has been emptied.
/// </summary>
[CreateAssetMenu(fileName = "QuestTask EmptyContainer", menuName = "ScriptableObjects/Quests/Tasks/Empty Container")]
public class QuestTaskEmptyContainer : AQuestTask
{
    [SerializeField] private ItemData _itemData = null;
    [SerializeField] private bool _showCounter = false;

    [SerializeField] private bool _checkContainerIsEmpty = false;
    [SerializeField] private AQuestTargetFinder _containerFinder = null;

    private bool _complete = false;

    public override void ForceCompleteTask()
    {
        _complete = true;
        InvokeOnTaskProgress();

        base.ForceCompleteTask();
    }

    public override bool TryCompleteTask(ActionStat actionStat = null)
    {
        if (actionStat == null)
        {
            return false;
        }

        // Stats with other Guids fall through to return the current IsCompleted; a matching stat
        // with the wrong item returns false.
        if (actionStat.Guid == _usedActionStat.Guid)
        {
            if (!CompareActionStatData(actionStat.Data))
            {
                return false;
            }

            if (_complete)
            {
                ClearOnTaskProgress();
                IsCompleted = true;
            }
        }

        return IsCompleted;
    }

    public override bool CompareActionStatData(AActionStatData data = null)
    {
        // Compares the reported item Guid with the configured item's Guid.
        ItemDataActionStatData itemData = data as ItemDataActionStatData;

        if (itemData.ItemDataGuid == null)
        {
            return false;
        }

        if (_itemData.Guid != itemData.ItemDataGuid)
        {
            return false;
        }

        _complete = true;
        InvokeOnTaskProgress();

        return _complete;
    }

    public override void Initialize()
    {
        if (_checkContainerIsEmpty)
        {
            // The finder resolves the container from the scene locator. If nothing is found, it
            // has no Pot, or the Pot holds something, the task stays incomplete.
            _containerFinder.FindObject(SceneServiceLocator.Instance, out ServiceLocator containerServiceLocator);

            if (containerServiceLocator != null)
            {
                if (containerServiceLocator.TryGetServiceLocatorComponent(out Pot pot))
                {
                    if (pot.IsEmpty)
                    {
                        ForceCompleteTask();
                        return;
                    }
                }
            }
        }
    }

    public override void Initialize(ASaveQuestTask saveQuestTask)
    {
        SaveQuestTaskBoolValue saveQuestTaskBoolValue = saveQuestTask as SaveQuestTaskBoolValue;
        _complete = saveQuestTaskBoolValue.Value;
        IsCompleted = _complete;
    }

    public override ASaveQuestTask GetQuestTaskSaveData()
    {
        return new SaveQuestTaskBoolValue(_complete);
    }
}
