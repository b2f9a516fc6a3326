using System;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// One step of a quest. The quest manager hands it every recorded stat; the task counts those of
/// _usedActionStat whose data matches and completes itself.
/// </summary>
public abstract class AQuestTask : SerializedScriptableObject
{
    [SerializeField] protected ActionStat _usedActionStat;
    [SerializeField] private AQuestTargetFinder _targetFinder;

    /// <summary>
    /// Raised when the task's progress changes. A completed task clears its listeners.
    /// </summary>
    public event Action<AQuestTask> OnTaskProgress;

    public bool IsCompleted { get; set; }
    public AQuestTargetFinder TargetFinder => _targetFinder;

    protected void InvokeOnTaskProgress()
    {
        OnTaskProgress?.Invoke(this);
    }

    public void ClearOnTaskProgress()
    {
        OnTaskProgress = null;
    }

    public virtual void ForceCompleteTask()
    {
        ClearOnTaskProgress();
        IsCompleted = true;
    }

    /// <summary>
    /// Returns IsCompleted after taking the stat into account.
    /// </summary>
    public abstract bool TryCompleteTask(ActionStat actionStat = null);

    /// <summary>
    /// Whether the stat's data is the one this task waits for; a task without a condition takes any.
    /// </summary>
    public virtual bool CompareActionStatData(AActionStatData data = null)
    {
        return true;
    }

    /// <summary>
    /// Progress text such as "(1/3)"; empty for a task without a counter.
    /// </summary>
    public virtual string GetCounter()
    {
        return "";
    }

    /// <summary>
    /// Looks up what the task needs in the scene when its quest becomes active.
    /// </summary>
    public virtual void Initialize()
    {
    }

    /// <summary>
    /// Restores the progress GetQuestTaskSaveData wrote.
    /// </summary>
    public virtual void Initialize(ASaveQuestTask saveQuestTask)
    {
    }

    public abstract ASaveQuestTask GetQuestTaskSaveData();
}
