/*
 * Reward coroutine that generates a configured order through the scene's OrdersManager, but only
 * when the padlock gates allow it; every failed check ends the coroutine without effect.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// This is a quest reward that will trigger a generation of an order when awarded.
/// </summary>
[CreateAssetMenu(fileName = "QuestReward Order", menuName = "ScriptableObjects/Quests/Rewards/Order")]
public class QuestRewardPopupGenerateOrder : AQuestReward
{
    [SerializeField] private Order _order = null;
    [SerializeField] private NPCInfo _orderNPC = null;

    [SerializeField] private PadlockList _padlocks = null;

    [SerializeField] private PadlockList _reversedPadlocks = null;

    /// <inheritdoc cref="AQuestReward"/>
    public override IEnumerator AwardPlayer()
    {
        if (_padlocks.IsAnyPadlockLocked())
            yield break;

        // When the reversed list has entries, at least one of them must be locked; an empty
        // reversed list imposes no condition.
        if (_reversedPadlocks.Padlocks.Count > 0 && !_reversedPadlocks.IsAnyPadlockLocked())
            yield break;

        if (SceneServiceLocator.Instance == null)
            yield break;

        if (!SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out OrdersManager ordersManager))
            yield break;

        _order.SetNPCInfo(_orderNPC);

        ordersManager.GenerateNewOrder(_order);
    }
}
