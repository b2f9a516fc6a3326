// The engine's part: the quest manager with a chain of two quests, the progression's unlockables and the quest marker, as the scene and the quest assets set them.
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;

public partial class FactoryScene
{
    /// <summary>
    /// Quest 1 "Stock the shelf": put the cup on the quest shelf (2, 0.8, 3.2); rewards +100
    /// reputation and the balcony door. Quest 2 "Open the steam valve": take the heater's valve
    /// once it stands at 10% or more; rewards +10 reputation. Quest 3 "Remove the planks": unlock
    /// the balcony planks by hand with the upgrade module (needs reputation level 2). The balcony
    /// itself unlocks at reputation level 1. The marker follows the open task's target.
    /// </summary>
    partial void BuildQuests()
    {
        // The "All" entry stands for any held item; it is the key for the shelf's drop
        // interaction, the spots' animation targets and a pickable's second pickup interaction.
        ItemData anyItem = SceneItems.Data("All");
        ItemData emptyHand = SceneItems.Data<EmptyHand>("EmptyHand");
        ActionStat spotStat = ScriptableObject.CreateInstance<ActionStat>();
        spotStat.name = "Item On Machine Spot";
        ActionStat upgradeStat = ScriptableObject.CreateInstance<ActionStat>();
        upgradeStat.name = "Upgrade Unlocked";

        // The search includes inactive children, so an existing ProgressionManager anywhere under
        // Root is reused; only when none exists is a new "Progression" object created.
        ProgressionManager progression = Root.GetComponentInChildren<ProgressionManager>(true) ?? Add("Progression").AddComponent<ProgressionManager>();
        if (Root.GetComponentInChildren<MachinesManager>(true) == null)
            progression.gameObject.AddComponent<MachinesManager>();
        // An upgrade stat already on the progression wins over the fresh one, so the plank task
        // below watches the same stat instance that the progression holds.
        if (EngineLoop.GetField(progression, "_upgradeStat") == null)
            Set(progression, "_upgradeStat", upgradeStat);
        else
            upgradeStat = (ActionStat)EngineLoop.GetField(progression, "_upgradeStat");

        // The shelf takes the cup and the jar; each placement records the spot stat.
        GameObject shelf = Add("QuestShelf");
        shelf.transform.position = new Vector3(2f, 0.8f, 3.2f);
        // The drop action records the spot stat on each placement; the cup task below is built on
        // that same spotStat instance.
        DropItemOnTargetAction dropOnShelf = shelf.AddComponent<DropItemOnTargetAction>();
        Set(dropOnShelf, "_spotStat", spotStat);
        ActionStat placedStat = ScriptableObject.CreateInstance<ActionStat>();
        placedStat.name = "Item Placed";
        Set(dropOnShelf, "_performedStat", placedStat);
        ItemData shelfData = SceneItems.Data("QuestShelf");
        SceneItems.Item(shelf, shelfData, SceneItems.Info((anyItem, SceneItems.Interaction(dropOnShelf, InteractionType.PrimaryInteraction))), new Vector3(0.8f, 0.1f, 0.4f));
        var targets = new List<TargetsForAnimation>();
        // There are two spots, 0.25 left and right of the shelf centre and 0.15 above it, each an
        // animation target for any item.
        foreach (float x in new[] { -0.25f, 0.25f })
        {
            GameObject spot = Add("ShelfSpot", shelf);
            spot.transform.localPosition = new Vector3(x, 0.15f, 0f);
            targets.Add(new TargetsForAnimation { target = spot.transform, item = anyItem });
        }
        AnimationsContainer spots = shelf.AddComponent<AnimationsContainer>();
        Set(spots, "_targetsForAnimation", targets);
        DropItemTarget shelfTarget = shelf.AddComponent<DropItemTarget>();
        // The target's own save service keeps what is attached to it.
        Set(shelf.AddComponent<DropItemTargetSaveService>(), "_guid", "QuestShelf Target");
        // Building this list also creates the jar at (1.2, 0.9, 2.8) through Pickable, so the jar
        // exists only because the shelf allows it.
        Set(shelfTarget, "_itemsAllowed", new List<ItemData> { ItemDatabase.GetEntry("Cup"), Pickable("Jar", new Vector3(1.2f, 0.9f, 2.8f), emptyHand, anyItem).ItemData });
        Set(shelfTarget, "_canAttachMultipleItems", true);
        Set(shelfTarget, "_animationsContainer", spots);

        // The upgrade module lies beside the shelf; the planks take it by hand.
        ItemDataContainer module = Pickable("PlanksModule", new Vector3(1.4f, 0.9f, 3.2f), emptyHand, anyItem);
        ItemData moduleData = module.ItemData;
        // The module's unlock type must match the planks' Unlockable and the plank task's
        // _unlockType, which both use BalconyDoorPlanks.
        Set(module.gameObject.AddComponent<UpgradeModuleForMachine>(), "_unlockType", UnlockType.BalconyDoorPlanks);

        GameObject planks = Add("BalconyPlanks");
        planks.transform.position = new Vector3(2.8f, 1f, 3.2f);
        UnlockUpgradeByHandAction unlockByHand = planks.AddComponent<UnlockUpgradeByHandAction>();
        // The planks' only interaction is keyed to the module's item data, so the unlock-by-hand
        // action is offered only while the module is held.
        SceneItems.Item(planks, SceneItems.Data("BalconyPlanks"), SceneItems.Info((moduleData, SceneItems.Interaction(unlockByHand, InteractionType.PrimaryInteraction))), new Vector3(0.4f, 1f, 0.1f));
        GameObject boards = Add("Boards", planks);
        Unlockable planksUnlockable = Unlockable(planks, UnlockType.BalconyDoorPlanks, 2);
        Set(planksUnlockable, "_checkReputationLevel", true);
        // On unlock the child "Boards" object is switched off.
        Set(planksUnlockable, "_visualsToDeactivate", new List<GameObject> { boards });

        // The door has no reputation flag set here; the first quest's door reward names the same
        // UnlockType.
        Unlockable balconyDoor = Unlockable(Add("BalconyDoor"), UnlockType.BalconyDoor, 5);
        Set(balconyDoor, "_visualsToActivate", new List<GameObject> { Add("OpenDoor", balconyDoor.gameObject) });
        // Only the balcony sets _unlockByReputation, with level 1.
        Unlockable balcony = Unlockable(Add("Balcony"), UnlockType.Balcony, 1);
        Set(balcony, "_unlockByReputation", true);
        Set(balcony, "_visualsToActivate", new List<GameObject> { Add("BalconyLight", balcony.gameObject) });

        // Quest assets: the targets are scene transforms handed over by variables that the targets set.
        QuestTaskPutItemOnMachineSpot putCup = Asset<QuestTaskPutItemOnMachineSpot>("Put the cup on the shelf", spotStat, Finder(shelf.transform));
        Set(putCup, "_itemData", ItemDatabase.GetEntry("Cup"));
        Set(putCup, "_machineData", shelfData);
        Set(putCup, "_putAmount", 1);
        Set(putCup, "_showCounter", true);
        QuestRewardReputation reputationReward = ScriptableObject.CreateInstance<QuestRewardReputation>();
        Set(reputationReward, "_rewardReputation", 100);
        QuestRewardUnlockUpgrade doorReward = ScriptableObject.CreateInstance<QuestRewardUnlockUpgrade>();
        Set(doorReward, "_upgradeToUnlock", UnlockType.BalconyDoor);

        QuestTaskInstallUpgrade removePlanks = Asset<QuestTaskInstallUpgrade>("Remove the planks", upgradeStat, Finder(planks.transform));
        Set(removePlanks, "_unlockType", UnlockType.BalconyDoorPlanks);
        // The plank quest is built first so that the shelf quest can list it as its next quest.
        Quest secondQuest = Quest("Remove the planks", removePlanks);
        Quest firstQuest = Quest("Stock the shelf", putCup, reputationReward, doorReward);
        firstQuest.NextQuests.Add(secondQuest);

        QuestsDatabase database = ScriptableObject.CreateInstance<QuestsDatabase>();
        // The plank quest gets a database entry of its own besides being linked as the shelf
        // quest's next quest.
        database.Entries["quest-shelf"] = firstQuest;
        database.Entries["quest-planks"] = secondQuest;

        // Between the two, when the power area's heater is in: open its steam valve to a tenth.
        Transform steamValve = System.Array.Find(Root.GetComponentsInChildren<Transform>(true), item => item.name == "Steam Valve");
        if (steamValve != null)
        {
            UseMachineElementAction useValve = steamValve.GetComponent<UseMachineElementAction>();
            // When the valve action has no performed stat, a new one is created, so that the
            // action and the valve task share one stat instance.
            if (EngineLoop.GetField(useValve, "_performedStat") == null)
                Set(useValve, "_performedStat", ScriptableObject.CreateInstance<ActionStat>());
            QuestTaskValveValue openValve = Asset<QuestTaskValveValue>("Open the steam valve", (ActionStat)EngineLoop.GetField(useValve, "_performedStat"), Finder(steamValve));
            // The machine is the item data on the valve's parent; this field is set by its plain
            // name "Machine", without an underscore.
            Set(openValve, "Machine", steamValve.parent.GetComponent<ItemDataContainer>().ItemData);
            Set(openValve, "_amount", 10);
            Set(openValve, "_showCounter", true);
            QuestRewardReputation valveReward = ScriptableObject.CreateInstance<QuestRewardReputation>();
            Set(valveReward, "_rewardReputation", 10);
            Quest valveQuest = Quest("Open the steam valve", openValve, valveReward);
            // Without the Clear the shelf quest would list both the valve quest and the plank
            // quest as next quests; after it the chain runs shelf, valve, planks.
            firstQuest.NextQuests.Clear();
            firstQuest.NextQuests.Add(valveQuest);
            valveQuest.NextQuests.Add(secondQuest);
            database.Entries["quest-valve"] = valveQuest;
        }

        GameObject quests = Add("Quests");
        QuestManager questManager = quests.AddComponent<QuestManager>();
        Set(questManager, "_questsDatabase", database);
        // The title object is created as a child of a new "QuestPanel" object.
        GameObject title = Add("QuestTitle", Add("QuestPanel"));
        QuestTitleUI titleUI = title.AddComponent<QuestTitleUI>();
        Set(titleUI, "_nameText", title.AddComponent<TextMeshProUGUI>());
        Set(titleUI, "_nameLocalize", title.AddComponent<Localize>());
        Set(questManager, "_questTitleUI", titleUI);
        Set(questManager, "_targetMarker", Add("QuestMarker").transform);
        // The starter is handed the shelf quest as the quest to start.
        Set(quests.AddComponent<TemporaryQuestStarter>(), "_startQuest", firstQuest);
    }

    /// <summary>An item the player picks up and puts down; the jar is an empty container.</summary>
    private ItemDataContainer Pickable(string name, Vector3 position, ItemData emptyHand, ItemData anyItem)
    {
        GameObject item = Add(name);
        item.transform.position = position;
        // One pickup interaction is reused for both the empty-hand key and the any-item key.
        Interaction pickup = SceneItems.Interaction(item.AddComponent<PickupAction>(), InteractionType.PrimaryInteraction);
        item.AddComponent<PutDownAction>();
        item.AddComponent<DropAction>();
        ItemData data = SceneItems.Data(name);
        // The new data is stored in the item database under its Guid, replacing any entry with
        // that Guid.
        ItemDatabase.Entries[data.Guid] = data;
        SceneItems.Item(item, data, SceneItems.Info((emptyHand, pickup), (anyItem, pickup)), Vector3.one * 0.15f);
        // Only the item named "Jar" gets the container setup: Decoration type, an ingredient
        // container with a Rigidbody and a save service under a fixed guid.
        if (name == "Jar")
        {
            data.Type = ItemType.Decoration;
            IngredientContainer jar = item.AddComponent<IngredientContainer>();
            jar.Amount = new ReferenceValue<int>(0, true, 0, 300);
            jar.IngredientsParameters = new ObservableList<IngredientParameters>();
            jar.Rigidbody = item.AddComponent<Rigidbody>();
            Set(item.AddComponent<IngredientContainerSaveService>(), "_guid", "Jar Container");
        }
        // The ItemDataContainer is looked up on the object; callers read its ItemData.
        return item.GetComponent<ItemDataContainer>();
    }

    /// <summary>
    /// Adds an Unlockable with the given type and level and an empty deactivation list, so
    /// unlocking it switches off no other objects unless a caller adds some.
    /// </summary>
    private static Unlockable Unlockable(GameObject owner, UnlockType type, int level)
    {
        Unlockable unlockable = owner.AddComponent<Unlockable>();
        Set(unlockable, "_unlockType", type);
        Set(unlockable, "_availableFromLevel", level);
        Set(unlockable, "_objectsToDeactivateWhenThisIsActivated", new List<GameObject>());
        return unlockable;
    }

    /// <summary>
    /// Each call creates a new TransformVariable: the setter on the target writes it and the
    /// returned finder reads it, so target and finder are bound one to one.
    /// </summary>
    private static AQuestTargetFinder Finder(Transform target)
    {
        TransformVariable variable = ScriptableObject.CreateInstance<TransformVariable>();
        Set(target.gameObject.AddComponent<TransformVariableSetter>(), "_transformVariable", variable);
        QuestTargetFinderTransformVariable finder = ScriptableObject.CreateInstance<QuestTargetFinderTransformVariable>();
        Set(finder, "_transformVariable", variable);
        return finder;
    }

    /// <summary>
    /// The name becomes the asset name; the task is tied to the stat it counts and to the finder
    /// that locates its target.
    /// </summary>
    private static T Asset<T>(string name, ActionStat stat, AQuestTargetFinder finder) where T : AQuestTask
    {
        T task = ScriptableObject.CreateInstance<T>();
        task.name = name;
        Set(task, "_usedActionStat", stat);
        Set(task, "_targetFinder", finder);
        return task;
    }

    /// <summary>
    /// The title string is cast to a LocalizedString; each quest gets exactly one task, and the
    /// reward list may be empty, as it is for the plank quest.
    /// </summary>
    private static Quest Quest(string title, AQuestTask task, params AQuestReward[] rewards)
    {
        Quest quest = ScriptableObject.CreateInstance<Quest>();
        quest.name = title;
        Set(quest, "_title", (LocalizedString)title);
        quest.Tasks.Add(task);
        quest.Rewards.AddRange(rewards);
        return quest;
    }
}
