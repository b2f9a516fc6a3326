using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is a quest reward that will trigger a free shop item order from the shop menu.
/// </summary>
[CreateAssetMenu(fileName = "Reward Shop Order", menuName = "ScriptableObjects/Quests/Rewards/Shop Order")]
public class QuestRewardShopOrder : AQuestReward
{
    [SerializeField] private List<ItemData> _orderItems = null;

    public override IEnumerator AwardPlayer()
    {
        if (!SceneServiceLocator.Instance)
            yield break;
        
        if (!SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out ShopManager shopManager))
            yield break;
        
        // The items go directly to CompleteTransaction, and nothing here charges the player.
        shopManager.CompleteTransaction(CreateOrder(_orderItems));
    }

    /// <summary>
    /// Creates a new order from the order data.
    /// </summary>
    /// <param name="orderDatas">The order data to create the order from.</param>
    /// <returns>Returns a new free order that was created from the order data.</returns>
    private List<OrderItem> CreateOrder(List<ItemData> orderDatas)
    {
        List<OrderItem> orders = new List<OrderItem>();

        // Each entry becomes its own line with a count of 1, so an item listed twice gives two
        // lines, not one line of 2. An empty list gives an empty order.
        foreach (ItemData orderData in orderDatas)
        {
            OrderItem newOrder = new OrderItem();
            newOrder.Initialize(orderData, 1);
            orders.Add(newOrder);
        }

        return orders;
    }
}
