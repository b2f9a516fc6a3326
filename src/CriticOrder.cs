/*
 * Holds a critic order's level, Order and generated flag; the save form copies only the level and
 * the flag, leaving out the Order.
 */
using System;

[Serializable]
public class CriticOrder
{
    public int OrderLevel;
    public Order Order;
    public bool IsGenerated;
}

[Serializable]
public class CriticOrderSaveData
{
    public int OrderLevel;
    public bool IsGenerated;
    
    public CriticOrderSaveData(CriticOrder criticOrder)
    {
        OrderLevel = criticOrder.OrderLevel;
        IsGenerated = criticOrder.IsGenerated;
    }
}
