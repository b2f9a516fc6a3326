using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the quests in progress. Every recorded stat goes to the active quest's open tasks; when
/// all its tasks are done the quest completes, its rewards are granted and the quests after it
/// start. The marker follows the target of the active quest's first open task. The save keeps the
/// completed quests and the active one with its tasks' progress.
/// </summary>
public class QuestManager : MonoBehaviour, IServiceLocatorComponent, IQuestManager, IAwake, IUpdateable, ISaveable<SaveData>
{
    [ServiceLocatorComponent] private StatsManager _statsManager;

    [SerializeField] private QuestsDatabase _questsDatabase;
    [SerializeField] private QuestTitleUI _questTitleUI;
    [SerializeField] private Transform _targetMarker;

    private readonly List<Quest> _quests = new List<Quest>();
    private readonly List<Quest> _completedQuests = new List<Quest>();
    private readonly HashSet<AQuestTask> _completedTasks = new HashSet<AQuestTask>();
    private Quest _activeQuest;

    public event Action<Quest> OnQuestStarted;
    public event Action<Quest> OnQuestActivated;
    public event Action<Quest> OnQuestCompleted;
    public event Action<Quest, AQuestTask> OnQuestTaskCompleted;
    public event Action<Quest, AQuestTask> OnQuestTaskProgressed;

    public ServiceLocator MyServiceLocator { get; set; }
    public bool Enabled => enabled;

    public void CustomAwake()
    {
        // Quest assets keep their progress between sessions, so every session starts them afresh.
        if (_questsDatabase != null)
            _questsDatabase.ClearQuests();

        if (_statsManager != null)
            _statsManager.OnStatisticAdded += HandleStatisticAdded;
    }

    private void OnDestroy()
    {
        if (_statsManager != null)
            _statsManager.OnStatisticAdded -= HandleStatisticAdded;
    }

    public void CustomUpdate()
    {
        if (_targetMarker == null)
            return;

        AQuestTask task = _activeQuest != null ? _activeQuest.Tasks.FirstOrDefault(questTask => !questTask.IsCompleted) : null;
        Transform target = task != null && task.TargetFinder != null ? task.TargetFinder.FindObject(SceneServiceLocator.Instance) : null;

        _targetMarker.gameObject.SetActive(target != null);
        if (target != null)
            _targetMarker.position = target.position;
    }

    public void AddQuest(Quest quest, bool setQuestActive = false)
    {
        if (quest == null || _completedQuests.Contains(quest))
            return;

        if (!_quests.Contains(quest))
        {
            _quests.Add(quest);
            OnQuestStarted?.Invoke(quest);
        }

        if (setQuestActive)
            ActivateQuest(quest);
    }

    /// <summary>
    /// Makes the quest the one the stats go to: runs its activation behaviours, then lets its tasks
    /// look up the scene. A task already done at that point completes at once.
    /// </summary>
    public void ActivateQuest(Quest quest)
    {
        if (quest == null || quest == _activeQuest || _completedQuests.Contains(quest))
            return;

        AddQuest(quest);
        _activeQuest = quest;

        if (_questTitleUI != null)
            _questTitleUI.SetQuestTitle(quest.Title);

        OnQuestActivated?.Invoke(quest);
        StartCoroutine(ExecuteActivationBehaviours(quest));

        foreach (AQuestTask task in quest.Tasks)
        {
            task.OnTaskProgress -= HandleTaskProgress;
            task.OnTaskProgress += HandleTaskProgress;
            task.Initialize();
        }

        CheckActiveQuest();
    }

    public Quest GetActiveQuest()
    {
        return _activeQuest;
    }

    public bool CheckQuestIsComplete(Quest quest)
    {
        return _completedQuests.Contains(quest);
    }

    public SaveData CollectData(SaveData data)
    {
        data.CompletedQuests = _completedQuests.Select(GetQuestId).ToList();
        data.ActiveQuest = _activeQuest != null ? GetQuestId(_activeQuest) : null;
        data.ActiveQuestTasks = _activeQuest != null ? _activeQuest.Tasks.Select(task => task.GetQuestTaskSaveData()).ToList() : new List<ASaveQuestTask>();
        return data;
    }

    /// <summary>
    /// The active quest's tasks take their saved progress before it becomes active again.
    /// </summary>
    public void Initialize(SaveData save)
    {
        if (save == null || _questsDatabase == null)
            return;

        _completedQuests.AddRange(save.CompletedQuests.Select(_questsDatabase.GetEntry).Where(quest => quest != null));
        Quest activeQuest = _questsDatabase.GetEntry(save.ActiveQuest);
        if (activeQuest == null)
            return;

        for (int i = 0; i < activeQuest.Tasks.Count && i < save.ActiveQuestTasks.Count; i++)
            activeQuest.Tasks[i].Initialize(save.ActiveQuestTasks[i]);

        ActivateQuest(activeQuest);
    }

    private string GetQuestId(Quest quest)
    {
        return _questsDatabase.Entries.FirstOrDefault(entry => entry.Value == quest).Key;
    }

    private void HandleStatisticAdded(ActionStat actionStat)
    {
        if (_activeQuest == null)
            return;

        foreach (AQuestTask task in _activeQuest.Tasks.ToList())
        {
            if (!task.IsCompleted)
                task.TryCompleteTask(actionStat);
        }

        CheckActiveQuest();
    }

    private void HandleTaskProgress(AQuestTask task)
    {
        Quest quest = _quests.FirstOrDefault(questInProgress => questInProgress.Tasks.Contains(task));
        if (quest != null)
            OnQuestTaskProgressed?.Invoke(quest, task);
    }

    private void CheckActiveQuest()
    {
        Quest quest = _activeQuest;
        if (quest == null)
            return;

        foreach (AQuestTask task in quest.Tasks.Where(questTask => questTask.IsCompleted && _completedTasks.Add(questTask)).ToList())
            OnQuestTaskCompleted?.Invoke(quest, task);

        if (quest.Tasks.All(task => task.IsCompleted))
            CompleteQuest(quest);
    }

    private void CompleteQuest(Quest quest)
    {
        _quests.Remove(quest);
        _completedQuests.Add(quest);
        _activeQuest = null;

        OnQuestCompleted?.Invoke(quest);
        StartCoroutine(AwardPlayerAndStartNextQuests(quest));
    }

    private IEnumerator ExecuteActivationBehaviours(Quest quest)
    {
        foreach (AQuestActivationBehaviour activationBehaviour in quest.ActivationBehaviours)
            yield return activationBehaviour.ExecuteBehaviour();
    }

    /// <summary>
    /// The next quests start once every reward is granted. The first of them becomes active;
    /// without one, the quest waiting longest does.
    /// </summary>
    private IEnumerator AwardPlayerAndStartNextQuests(Quest quest)
    {
        foreach (AQuestReward reward in quest.Rewards)
            yield return reward.AwardPlayer();

        foreach (Quest nextQuest in quest.NextQuests)
            AddQuest(nextQuest);

        if (_activeQuest != null)
            yield break;

        Quest questToActivate = quest.NextQuests.FirstOrDefault(nextQuest => _quests.Contains(nextQuest));
        ActivateQuest(questToActivate != null ? questToActivate : _quests.FirstOrDefault());
    }
}
