using System.Collections.Generic;
using I2.Loc;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// A quest: its tasks, the behaviours run when it becomes active, the rewards granted when every
/// task is done, and the quests that follow it (the first one carries the chain on).
/// </summary>
[CreateAssetMenu(fileName = "Quest", menuName = "ScriptableObjects/Quests/Quest")]
public class Quest : SerializedScriptableObject
{
    [SerializeField] private LocalizedString _title;
    [SerializeField] private List<AQuestTask> _tasks = new List<AQuestTask>();
    [SerializeField] private List<AQuestActivationBehaviour> _activationBehaviours = new List<AQuestActivationBehaviour>();
    [SerializeField] private List<AQuestReward> _rewards = new List<AQuestReward>();
    [SerializeField] private List<Quest> _nextQuests = new List<Quest>();

    public LocalizedString Title => _title;
    public List<AQuestTask> Tasks => _tasks;
    public List<AQuestActivationBehaviour> ActivationBehaviours => _activationBehaviours;
    public List<AQuestReward> Rewards => _rewards;
    public List<Quest> NextQuests => _nextQuests;

    /// <summary>
    /// Puts every task back to its starting state, since an asset keeps what it was set to at run
    /// time.
    /// </summary>
    public void ClearQuests()
    {
        foreach (AQuestTask task in _tasks)
        {
            // A new task of the same kind saves the starting progress, which the task then loads.
            AQuestTask newTask = (AQuestTask)CreateInstance(task.GetType());
            task.Initialize(newTask.GetQuestTaskSaveData());
            Destroy(newTask);

            task.ClearOnTaskProgress();
            task.IsCompleted = false;
        }
    }
}
