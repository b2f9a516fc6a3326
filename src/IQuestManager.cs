/*
 * Quest tracking contract: add quests with optional immediate activation, fetch the active quest,
 * and subscribe to quest and task lifecycle events.
 */
using System;

public interface IQuestManager 
{
    event Action<Quest> OnQuestStarted;
    event Action<Quest> OnQuestActivated;
    event Action<Quest> OnQuestCompleted;
    event Action<Quest, AQuestTask> OnQuestTaskCompleted;
    event Action<Quest, AQuestTask> OnQuestTaskProgressed;

    void AddQuest(Quest quest, bool setQuestActive=false);
    void ActivateQuest(Quest quest);
    Quest GetActiveQuest();
}
