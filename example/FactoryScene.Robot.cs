// The engine's part: the robot's area (jobs R1-R9): the robot and its docking station around (10.5, 0, -2), its managers, drop points and a triggerable machine it works on.
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class FactoryScene
{
    /// <summary>A scene variant whose robot comes without that function installed.</summary>
    public void RobotWithout(AIFunctionType function) =>
        ((List<AIFunctionType>)EngineLoop.GetField(Root.GetComponentInChildren<AIUpgradeManager>(true), "_unlockedFunctions")).Remove(function);

    partial void BuildRobot()
    {
        // The pathfinder wakes before the scene's scripts, as its execution order has it, so
        // AstarPath.active is set when they start.
        if (AstarPath.active == null)
            new GameObject("A*").AddComponent<AstarPath>();

        GameObject robotManagers = Add("Robot Managers");
        var upgrades = robotManagers.AddComponent<AIUpgradeManager>();
        Set(upgrades, "_allowedFunctions", new List<AIFunctionType>((AIFunctionType[])System.Enum.GetValues(typeof(AIFunctionType))));
        Set(upgrades, "_unlockedFunctions", new List<AIFunctionType>
            { AIFunctionType.Movement, AIFunctionType.ItemInteraction, AIFunctionType.MachineInteraction });
        Set(upgrades, "_optionalFunctions", new List<AIFunctionType> { AIFunctionType.Communication });
        robotManagers.AddComponent<AIUsableItemsManager>();
        robotManagers.AddComponent<AutomationManager>();
        // Shared managers the robot needs, added here only when no other area has.
        foreach (System.Type type in new[] { typeof(LocationsManager), typeof(MachinesManager), typeof(NotificationsSystem), typeof(PlayerManager),
                     typeof(WarehouseManager), typeof(ProgressionManager), typeof(StatsManager), typeof(VisualsManager), typeof(WindowManager), typeof(CrosshairManager) })
            if (Root.GetComponentsInChildren<Component>(true).All(component => !type.IsInstanceOfType(component)))
                robotManagers.AddComponent(type);

        var controller = robotManagers.AddComponent<AIController>();
        var npc = new NPCInfo(null, "Nougat");
        npc.name = "Nougat";
        Set(controller, "_robotNPCInfo", npc);
        ItemData energyCell = SceneItems.Data("Energy Cell"), module = SceneItems.Data("Robot Communication Module");
        Set(controller, "_robotPrefab", BuildRobotPrefab(npc, energyCell, module));
        RobotPickable("Energy Cell", new Vector3(9.5f, 0.1f, -3.5f), energyCell).gameObject.AddComponent<ConsumableForAI>();
        Set(FindRobotItem<ConsumableForAI>("Energy Cell"), "_consumableType", AIConsumableType.Energy);
        Set(FindRobotItem<ConsumableForAI>("Energy Cell"), "_amount", 30);
        var upgrade = RobotPickable("Robot Communication Module", new Vector3(9.9f, 0.1f, -3.5f), module).gameObject.AddComponent<UpgradeModuleForAI>();
        Set(upgrade, "_functionTypes", new[] { AIFunctionType.Communication });
        Set(upgrade, "_dropAction", upgrade.GetComponent<DropAction>());
        Set(controller, "_actions", new List<AIBaseAction>());
        AdditionalActions menu = BuildCommandMenuPrefab();
        Set(controller, "_actionsWindowPrefab", menu);

        if (Root.GetComponentInChildren<WarehouseManager>(true) is { } warehouse && EngineLoop.GetField(warehouse, "_castPoint") == null)
        {
            GameObject zone = Add("Robot Warehouse Zone");
            zone.transform.position = new Vector3(12f, 0.5f, -6f);
            Set(warehouse, "_castPoint", zone.transform);
            var area = zone.AddComponent<BoxCollider>();
            area.size = new Vector3(2f, 1f, 2f);
            area.isTrigger = true;
            Set(warehouse, "_warehouseCollider", area);
        }

        BuildDockingStation();
        BuildCocoaSilo();
        BuildAutomationEditor();
        BuildStorage(menu);

        // The coal's prefab offers the robot's menu (secondary interaction), and the furnace's
        // prefab lets the robot use items on it: "Use it on a machine".
        foreach (IngredientCoal coal in Root.GetComponentsInChildren<IngredientCoal>(true))
        {
            var coalMenu = coal.gameObject.AddComponent<AIShowMoreActions>();
            coalMenu.IsUsableByAI = true;
            Set(coalMenu, "_actionsWindowPrefab", menu);
            Set(coalMenu, "_actions", new List<AIBaseAction>());
            InteractionInfo info = (InteractionInfo)EngineLoop.GetField(coal.GetComponent<ItemDataContainer>(), "_interactionInfo");
            info.Interactions.First(entry => entry.Key is EmptyHand).Value.Add(SceneItems.Interaction(coalMenu, InteractionType.SecondaryInteraction));
        }
        foreach (Furnace furnace in Root.GetComponentsInChildren<Furnace>(true))
        {
            furnace.IsUsableByAI = true;
            RobotUnlockable(furnace.gameObject);
        }

        // The robot's menu lists every machine by its item data, as each machine prefab holds one.
        foreach (Machine machine in Root.GetComponentsInChildren<Machine>(true))
            if (machine.GetComponentInParent<ServiceLocator>(true) is { } locator && locator.GetComponentsInChildren<ItemDataContainer>(true).Length == 0)
                locator.gameObject.AddComponent<ItemDataContainer>().ItemData = SceneItems.Data(machine.name);
    }

    /// <summary>
    /// A storage corner at (12.5, 0, 0) where the robot sets things down, and a cocoa sack the
    /// player can hand to the robot (secondary interaction opens the robot's menu for it, the
    /// additive one has the robot pick it up).
    /// </summary>
    private void BuildStorage(AdditionalActions menu)
    {
        GameObject storage = Add("Robot Storage");
        storage.transform.position = new Vector3(12.5f, 0f, 0f);
        var info = ScriptableObject.CreateInstance<LocationInfo>();
        info.LocationType = LocationType.Storage;
        var points = storage.AddComponent<ItemDropPointsManager>();
        GameObject point = Add("Robot Storage Drop Point", storage);
        point.transform.localPosition = new Vector3(0f, 0.1f, 0.5f);
        Set(points, "_defaultItemDropPoint", point.transform);
        var location = storage.AddComponent<LocationSettings>();
        Set(location, "LocationInfo", info);
        Set(location, "_itemDropPointsManager", points);
        RobotUnlockable(storage);

        GameObject sack = Add("Cocoa Sack");
        sack.transform.position = new Vector3(9f, 0.1f, 1.5f);
        var pickup = sack.AddComponent<PickupAction>();
        sack.AddComponent<DropAction>();
        sack.AddComponent<PutDownAction>();
        var robotPickUp = sack.AddComponent<AIPickUpItemAction>();
        var robotMenu = sack.AddComponent<AIShowMoreActions>();
        robotMenu.IsUsableByAI = true;
        Set(robotMenu, "_actionsWindowPrefab", menu);
        Set(robotMenu, "_actions", new List<AIBaseAction>());
        ItemData data = SceneItems.Data("Cocoa Sack");
        ItemDatabase.Entries[data.Guid] = data;
        data.Prefab = SceneItems.Item(sack, data, SceneItems.Info(
            (SceneItems.Data<EmptyHand>("EmptyHand"), SceneItems.Interaction(pickup, InteractionType.PrimaryInteraction)),
            (SceneItems.Data<EmptyHand>("EmptyHand"), SceneItems.Interaction(robotMenu, InteractionType.SecondaryInteraction)),
            (SceneItems.Data<EmptyHand>("EmptyHand"), SceneItems.Interaction(robotPickUp, InteractionType.AdditiveInteraction))), Vector3.one * 0.3f);
        sack.AddComponent<Rigidbody>();
    }

    /// <summary>
    /// The automation editor of the handbook's robot page: which machine and value trigger the
    /// robot, and what it does then. Its dropdowns call the editor as the scene's events do.
    /// </summary>
    private void BuildAutomationEditor()
    {
        GameObject window = Add("Automation Editor");
        var editor = window.AddComponent<AutomationEditor>();
        GameObject content = Add("Automation Content", window);
        Set(editor, "_content", content);
        var name = Add("Automation Name", content).AddComponent<TMP_InputField>();
        name.onEndEdit.AddListener(_ => editor.OnEndEditName());
        Set(editor, "_inputField", name);

        TMP_Dropdown Dropdown(string label, GameObject parent) => Add(label, parent).AddComponent<TMP_Dropdown>();
        var trigger = Add("Automation Trigger", content).AddComponent<AutomationTriggerObserver>();
        Set(trigger, "_content", Add("Automation Trigger Content", content).transform);
        var machines = Dropdown("Automation Machine", content);
        machines.onValueChanged.AddListener(_ => trigger.OnMachineChange());
        Set(trigger, "_triggerObservers", machines);
        var types = Dropdown("Automation Trigger Type", content);
        types.onValueChanged.AddListener(_ => trigger.OnTriggerTypeChange());
        Set(trigger, "_triggerTypes", types);
        T TriggerPrefab<T>(string label, ComparisonType[] comparisons) where T : AutomationBaseTrigger
        {
            GameObject prefab = Prefab(label);
            var row = prefab.AddComponent<T>();
            var comparison = Add("Comparison", prefab).AddComponent<TMP_Dropdown>();
            comparison.onValueChanged.AddPersistentListener(row, nameof(row.OnComparisonTypesChange));
            Set(row, "_comparisonTypesDropdown", comparison);
            Set(row, "_comparisonTypes", comparisons);
            Set(row, "_triggerName", Add("Trigger Name", prefab).AddComponent<TextMeshProUGUI>());
            return row;
        }
        var boolTrigger = TriggerPrefab<AutomationBoolTrigger>("Automation Bool Trigger", new[] { ComparisonType.IsEqual, ComparisonType.IsNotEqual });
        var toggle = Add("Toggle", boolTrigger.gameObject).AddComponent<Toggle>();
        toggle.onValueChanged.AddPersistentListener(boolTrigger, nameof(boolTrigger.OnValueChange));
        Set(boolTrigger, "_toggle", toggle);
        Set(trigger, "_automationBoolTrigger", boolTrigger);
        var floatTrigger = TriggerPrefab<AutomationFloatTrigger>("Automation Float Trigger", ((ComparisonType[])System.Enum.GetValues(typeof(ComparisonType))).Skip(1).ToArray());
        var slider = Add("Slider", floatTrigger.gameObject).AddComponent<Slider>();
        slider.onValueChanged.AddPersistentListener(floatTrigger, nameof(floatTrigger.OnValueChange));
        Set(floatTrigger, "_slider", slider);
        Set(trigger, "_automationFloatTrigger", floatTrigger);
        Set(editor, "_automationTriggerObserver", trigger);

        var action = Add("Automation Action", content).AddComponent<AutomationActionSelector>();
        Set(action, "_ammountSlider", Add("Automation Amount", content).AddComponent<Slider>());
        var actions = Dropdown("Automation Action Type", content);
        actions.onValueChanged.AddListener(_ => action.OnActionChange());
        Set(action, "_actionsDropdown", actions);
        Set(action, "_actionValue1Dropdown", Dropdown("Automation Action Value 1", content));
        Set(action, "_actionValue2Dropdown", Dropdown("Automation Action Value 2", content));
        Set(action, "_itemDataDatabase", ItemDatabase);
        Set(editor, "_automationActionSelector", action);
        Add("Automation Save", content).AddComponent<Button>().onClick.AddListener(editor.OnSaveAutomation);

        // The handbook's robot page (the book's area) adds automations into this editor.
        GameObject item = Prefab("Automation Item");
        AutomationItemPrefab = item.AddComponent<AutomationItem>();
        Set(AutomationItemPrefab, "_automationName", Add("Automation Item Name", item).AddComponent<TextMeshProUGUI>());
        AutomationList = Add("Automation List", window).transform;
    }

    /// <summary>What the handbook's robot page is set with: the editor above, this item prefab and this list.</summary>
    public AutomationItem AutomationItemPrefab { get; private set; }
    public Transform AutomationList { get; private set; }

    private T FindRobotItem<T>(string name) where T : Component =>
        Root.GetComponentsInChildren<T>(true).First(component => component.name == name);

    /// <summary>An item the player picks up, lying on the floor.</summary>
    private ServiceLocator RobotPickable(string name, Vector3 position, ItemData data)
    {
        GameObject item = Add(name);
        item.transform.position = position;
        var pickup = item.AddComponent<PickupAction>();
        item.AddComponent<DropAction>();
        Interaction interaction = SceneItems.Interaction(pickup, InteractionType.PrimaryInteraction);
        ItemDatabase.Entries[data.Guid] = data;
        // The additive interaction sends the robot to pick it up, as the sack's does.
        Interaction robotPickUp = SceneItems.Interaction(item.AddComponent<AIPickUpItemAction>(), InteractionType.AdditiveInteraction);
        ServiceLocator locator = SceneItems.Item(item, data, SceneItems.Info((SceneItems.Data<EmptyHand>("EmptyHand"), interaction),
            (SceneItems.Data<EmptyHand>("EmptyHand"), robotPickUp), (SceneItems.Data("All"), interaction)), Vector3.one * 0.2f);
        item.AddComponent<Rigidbody>();
        return locator;
    }

    /// <summary>The robot's command menu window: a pool of buttons with a label each, a slider and a text.</summary>
    private static AdditionalActions BuildCommandMenuPrefab()
    {
        GameObject window = Prefab("Robot Command Menu");
        GameObject content = new GameObject("Content");
        content.transform.SetParent(window.transform, false);
        GameObject button = Prefab("Robot Command Button");
        button.AddComponent<Button>();
        GameObject label = new GameObject("Label");
        label.transform.SetParent(button.transform, false);
        label.AddComponent<TextMeshProUGUI>();
        label.AddComponent<I2.Loc.Localize>();
        var pool = window.AddComponent<ObjectPoolUtility>();
        Set(pool, "_prefab", button);
        Set(pool, "_parent", content.transform);
        var menu = window.AddComponent<AdditionalActions>();
        Set(menu, "_objectPoolUtility", pool);
        Set(menu, "_contentParent", content.transform);
        // Its animations tell the window when they end, as the clips' animation events do: the
        // opening one builds the buttons, the hiding one closes the window.
        var animator = window.AddComponent<Animator>();
        AnimationClip Clip(string name, string animationEvent)
        {
            var clip = new AnimationClip { name = name, length = 0.05f };
            clip.events = new[] { new AnimationEvent { functionName = animationEvent, time = 0.05f } };
            return clip;
        }
        Set(animator, "_controller", new RuntimeAnimatorController { animationClips = new[] { Clip("Show", "WindowOpened"), Clip("Hide", "OnDeleteWindow") } });
        Set(menu, "_animator", animator);
        Set(menu, "_sliderPrefab", Prefab("Robot Command Slider").AddComponent<Slider>());
        Set(menu, "_textPrefab", Prefab("Robot Command Text").AddComponent<TextMeshProUGUI>());
        return menu;
    }

    /// <summary>A triggerable machine with a lever the robot may use and control, at (11, 0, 1).</summary>
    private void BuildCocoaSilo()
    {
        GameObject silo = Add("Cocoa Silo");
        silo.transform.position = new Vector3(11f, 0f, 1f);
        silo.AddComponent<ServiceLocator>();
        silo.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
        silo.AddComponent<ItemDetectable>();
        silo.AddComponent<ItemDataContainer>().ItemData = SceneItems.Data("Cocoa Silo");
        var machine = silo.AddComponent<MachineTriggerable>();
        RobotUnlockable(silo);
        LeverController control = RobotHandLever("Cocoa Silo Lever", silo, machine, new Vector3(-0.7f, 1f, 0f));
        control.IsUsableByAI = true;
        control.IsControllableByAI = true;
    }

    /// <summary>An Unlockable of no upgrade type: the place or machine opens to the robot with the first reputation star, silently.</summary>
    private static void RobotUnlockable(GameObject owner)
    {
        var unlockable = owner.AddComponent<Unlockable>();
        Set(unlockable, "_unlockType", UnlockType.None);
        Set(unlockable, "_showRewardNotification", false);
    }

    /// <summary>
    /// A lever the player pulls by hand (hold Interaction and move the view), built as
    /// FormingHandControl's levers are. It stays inside its machine's locator, so the machine's
    /// interaction data (the use action for an empty hand) is what the player and the robot use
    /// on it.
    /// </summary>
    private LeverController RobotHandLever(string name, GameObject machineObject, Machine machine, Vector3 local)
    {
        GameObject lever = Add(name, machineObject);
        lever.transform.localPosition = local;
        lever.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.4f, 0.2f);
        lever.AddComponent<ItemDetectable>();
        var control = lever.AddComponent<LeverController>();
        control.Value = new NobleConnection.ClampedValues.ClampedValue(0f, 1f);
        Set(control, "_machine", machine);
        Set(control, "_controllerTransform", Add("Handle", lever).transform);
        Set(control, "_controllerSensitivity", 1f);
        Set(control, "_workingRangeAngle", 45);
        var use = lever.AddComponent<UseMachineElementAction>();
        Set(lever.AddComponent<ShowControllerInfo>(), "_controller", control);
        Set(machineObject.GetComponent<ItemDataContainer>(), "_interactionInfo",
            SceneItems.Info((SceneItems.Data<EmptyHand>("EmptyHand"), SceneItems.Interaction(use, InteractionType.PrimaryInteraction))));
        machine.MainController = control;
        return control;
    }

    private static RichAI BuildRobotPrefab(NPCInfo npc, ItemData energyCell, ItemData module)
    {
        GameObject robot = Prefab("Nougat");
        robot.AddComponent<ServiceLocator>();
        // The player uses an energy cell or a module on the robot.
        var container = robot.AddComponent<ItemDataContainer>();
        container.ItemData = SceneItems.Data("Nougat");
        Set(container, "_interactionInfo", SceneItems.Info(
            (energyCell, SceneItems.Interaction(robot.AddComponent<UseConsumableOnRobotAction>(), InteractionType.PrimaryInteraction)),
            (module, SceneItems.Interaction(robot.AddComponent<UseUpgradeModuleAction>(), InteractionType.PrimaryInteraction))));
        robot.AddComponent<ItemDetectable>();
        robot.AddComponent<ShowObjectInfo>();
        var agent = robot.AddComponent<RichAI>();
        robot.AddComponent<Seeker>();
        robot.AddComponent<Pathfinding.RVO.RVOSquareObstacle>();
        var tree = ScriptableObject.CreateInstance<RobotBehaviour>();
        NodeSelector root = NodeCreator.NodeSelector();
        root.AttachChildNode(NodeCreator.NodeCommand());
        Set(tree, "_rootNode", root);
        Set(tree, "_robotNpcInfo", npc);
        Set(robot.AddComponent<BehaviourController>(), "_behaviourTree", tree);
        robot.AddComponent<Nougat>();
        var animator = robot.AddComponent<Animator>();
        Set(robot.AddComponent<AIAnimationController>(), "_animator", animator);
        robot.AddComponent<UpgradeableParts>();
        var body = robot.AddComponent<BoxCollider>();
        body.size = new Vector3(0.6f, 1.2f, 0.6f);
        body.center = new Vector3(0f, 0.6f, 0f);

        GameObject hand = new GameObject("Robot Hand");
        hand.transform.SetParent(robot.transform, false);
        hand.transform.localPosition = new Vector3(0f, 0.8f, 0.4f);
        var aiHand = hand.AddComponent<AIHand>();
        Set(aiHand, "_camera", hand.transform);
        GameObject emptyHand = new GameObject("Robot Empty Hand");
        emptyHand.transform.SetParent(hand.transform, false);
        Set(aiHand, "_emptyHand", emptyHand.AddComponent<ItemServiceLocator>());
        hand.AddComponent<AIInventory>();
        robot.AddComponent<PickingUpItemControllerForAI>();

        GameObject door = new GameObject("Robot Door Sensor") { layer = LayerMask.NameToLayer("Ignore Raycast") };
        door.transform.SetParent(robot.transform, false);
        var sensor = door.AddComponent<BoxCollider>();
        sensor.isTrigger = true;
        Set(door.AddComponent<AIDoorController>(), "_collider", sensor);
        return agent;
    }

    private void BuildDockingStation()
    {
        GameObject station = Add("Docking Station");
        station.transform.position = new Vector3(10.5f, 0f, -2f);
        station.AddComponent<ServiceLocator>();
        // The station is the wall behind the robot's place, so the docked robot can be looked at.
        var wall = station.AddComponent<BoxCollider>();
        wall.size = new Vector3(1.2f, 2f, 0.3f);
        wall.center = new Vector3(0f, 1f, -0.6f);
        station.AddComponent<ItemDetectable>();
        // Looking at the station shows its rows (battery, maintenance mode).
        station.AddComponent<ShowObjectInfo>();
        station.AddComponent<ItemDataContainer>().ItemData = SceneItems.Data("Docking Station");
        var dock = station.AddComponent<AIDockingStation>();
        Set(dock, "_animator", station.AddComponent<Animator>());
        Transform Point(string name, Vector3 local)
        {
            GameObject point = Add(name, station);
            point.transform.localPosition = local;
            return point.transform;
        }
        Set(dock, "_spawnPoint", Point("Robot Spawn Point", Vector3.zero));
        Set(dock, "_callPoint", Point("Robot Call Point", Vector3.zero));
        Set(dock, "_rotationPoint", Point("Robot Rotation Point", new Vector3(0f, 0f, 1f)));

        // The station's lever springs back once let go; the station takes the next pull after that.
        Set(RobotHandLever("Docking Station Lever", station, dock, new Vector3(0.8f, 1f, -0.6f)), "_backToPosition", true);
        // The station comes with the first reputation star.
        var unlockable = station.AddComponent<Unlockable>();
        Set(unlockable, "_unlockType", UnlockType.DockingStation);
        Set(unlockable, "_unlockByReputation", true);
    }
}
