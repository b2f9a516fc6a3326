/*
 * Tracks a customer's NPC, busy flag and order counts; the save form refers to the NPC only by its
 * Guid and does not store IsBusy.
 */
using System;

[Serializable]
public class CustomerInfo
{
    public NPCInfo NPCInfo;
    public bool IsBusy;
    public int CompletedOrders;
    public int CompletedOrdersOnTime;
}

[Serializable]
public class CustomerInfoSaveData
{
    public string NPCGuid;
    public int CompletedOrders;
    public int CompletedOrdersOnTime;
    
    public CustomerInfoSaveData(CustomerInfo customerInfo)
    {
        NPCGuid = customerInfo.NPCInfo.Guid;
        CompletedOrders = customerInfo.CompletedOrders;
        CompletedOrdersOnTime = customerInfo.CompletedOrdersOnTime;
    }
}
