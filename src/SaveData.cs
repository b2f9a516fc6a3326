/*
 * One save file's contents, written and read by SaveManager through Newtonsoft JSON: every
 * ISaveable<SaveData> fills a fresh instance in turn, and each item save service adds one record
 * to Items.
 */
using System;
using System.Collections.Generic;
using SaveSystem;

/// <summary>
/// The whole save: each manager writes and reads its own fields, the items are kept one record per
/// item save service. Lists start empty, never null.
/// </summary>
[Serializable]
public class SaveData
{
    public OrderSaveInfo CurrentOrder;
    public List<OrderSaveInfo> GeneratedOrders = new List<OrderSaveInfo>();
    public float CounterTime;
    public List<CustomerInfoSaveData> Customers = new List<CustomerInfoSaveData>();
    public List<CriticOrderSaveData> CriticOrders = new List<CriticOrderSaveData>();

    public int AvailableFunds;
    public int ReputationAmount;
    public int ReputationLevel;

    public string ActiveQuest;
    /// <summary>
    /// The list holds ASaveQuestTask subclasses; TypeNameHandling.Auto writes each element's
    /// concrete type, so it reads back as that subclass.
    /// </summary>
    [UnityEngine.SerializeReference] public List<ASaveQuestTask> ActiveQuestTasks = new List<ASaveQuestTask>();
    public List<string> CompletedQuests = new List<string>();

    public List<UnlockType> ProgressionUnlocks = new List<UnlockType>();
    public List<AIFunctionType> AIUnlockedFunctions = new List<AIFunctionType>();

    public List<CustomizableSaveData> CustomizableSaveDatas = new List<CustomizableSaveData>();

    public List<ShapeLayoutSaveInfo> ShapeLayouts = new List<ShapeLayoutSaveInfo>();
    public List<PackagingLayoutSaveInfo> PackagingLayouts = new List<PackagingLayoutSaveInfo>();
    public List<DecoratingLayoutSaveInfo> DecoratingElementsLayouts = new List<DecoratingLayoutSaveInfo>();

    public int VendingMachineMoneyFromSelling;

    public List<string> PastEventsGuid = new List<string>();
    public string CurrentEventGuid;
    public int CurrentCounterValue;

    public List<ShopOrder> ShopOrders = new List<ShopOrder>();

    public AchievementsSaveData AchievementsSaveData = new AchievementsSaveData();

    /// <summary>
    /// Filled by ISaveable&lt;ServerPlayerSaveData&gt; components; on load they get null when no
    /// save file exists.
    /// </summary>
    public ServerPlayerSaveData PlayerSaveData = new ServerPlayerSaveData();

    /// <summary>
    /// On load, a scene item whose GUID has no record here is destroyed, and a record with no scene
    /// item is spawned again.
    /// </summary>
    public List<ItemSaveData> Items = new List<ItemSaveData>();
}
