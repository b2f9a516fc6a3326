/*
 * Adds the configured quest to the quest manager on the first Update, then disables itself so the
 * quest is added once per enable.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class TemporaryQuestStarter : SerializedMonoBehaviour, IServiceLocatorComponent
{
    public ServiceLocator MyServiceLocator { get; set; }

    [ServiceLocatorComponent(true, false)]
    private IQuestManager _questManager;

    [SerializeField]
    private Quest _startQuest;

    private void Update()
    {
        _questManager.AddQuest(_startQuest, true);
        enabled = false;
    }
}
