using System.Collections;
using UnityEngine;

/// <summary>
/// This is a quest reward that will trigger a clear of generated orders when awarded.
/// </summary>
[CreateAssetMenu(fileName = "QuestReward Clear Order", menuName = "ScriptableObjects/Quests/Rewards/Clear Order")]
public class QuestRewardPopupClearOrders : AQuestReward
{
    [SerializeField] private PadlockList _padlocks = null;

    [SerializeField] private PadlockList _reversedPadlocks = null;

    /// <inheritdoc cref="AQuestReward"/>
    public override IEnumerator AwardPlayer()
    {
        // If any padlock in this list is locked, the reward is skipped.
        if (_padlocks.IsAnyPadlockLocked())
            yield break;

        // Reversed padlocks gate the other way: a non-empty list with none locked skips the
        // reward. An empty list never blocks.
        if (_reversedPadlocks.Padlocks.Count > 0 && !_reversedPadlocks.IsAnyPadlockLocked())
            yield break;

        if (SceneServiceLocator.Instance == null)
            yield break;

        if (!SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out OrdersManager ordersManager))
            yield break;

        //Clear out all generated orders.
        ordersManager.ClearGeneratedOrders();
    }
}
