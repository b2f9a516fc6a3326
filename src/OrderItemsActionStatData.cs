using System;
using System.Collections.Generic;

/// <summary>
/// The items bought in one shop order.
/// </summary>
[Serializable]
public class OrderItemsActionStatData : AActionStatData
{
    public List<OrderItem> OrderItems;

    public OrderItemsActionStatData(List<OrderItem> orderItems)
    {
        OrderItems = orderItems;
    }
}
