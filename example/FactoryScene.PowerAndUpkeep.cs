// The engine's part: the power line (distributor, valve, gauges), a steam heater with its hand
// controls and worn screws, the wrench, an upgrade module, and the room customization machine.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.VFX;
using NobleConnection.ClampedValues;

public partial class FactoryScene
{
    /// <summary>
    /// The "Managers" object under Root that new managers are parented to. Transform.Find searches
    /// only direct children and returns null when there is no match, so Root needs a direct child
    /// of that name or the next step throws.
    /// </summary>
    private GameObject _puManagers;
    /// <summary>
    /// Key for every interaction in this area that is done with nothing in hand.
    /// </summary>
    private EmptyHand _puEmptyHand;

    /// <summary>
    /// The order of these builders matters. The heater must come first: the distributor reads its
    /// MainController, and the heater stores the wrench and module data that PuBuildWrench and
    /// PuBuildModule read.
    /// </summary>
    partial void BuildPowerAndUpkeep()
    {
        _puManagers = Root.transform.Find("Managers").gameObject;
        _puEmptyHand = SceneItems.Data<EmptyHand>("EmptyHand");
        // Both managers are reused if any already exist under Root, inactive ones included.
        // Otherwise a new one is added under Managers.
        PuManager<PowerManager>("PowerManager");
        PuManager<MachinesManager>("MachinesManager");
        Heater heater = PuBuildHeater(new Vector3(6f, 0f, -4f));
        PuBuildDistributor(new Vector3(8f, 0f, -2.5f), heater);
        PuBuildWrench(new Vector3(4.5f, 0.8f, -3f));
        PuBuildModule(new Vector3(4.5f, 0.8f, -2.2f));
        PuBuildDirtyForm(new Vector3(4.2f, 0.9f, -5.2f));
        PuBuildCustomization(new Vector3(-6f, 0f, -4f));

        // The machines here stand unlocked from the start, as the manager's editor list holds them.
        var progression = Root.GetComponentsInChildren<ProgressionManager>(true).FirstOrDefault() ??
                          Add("ProgressionManager").AddComponent<ProgressionManager>();
        // The field must hold a HashSet<UnlockType>: the cast throws on any other type, and Add
        // throws on null. Adding a type that is already present leaves the set unchanged.
        var unlocked = (HashSet<UnlockType>)EngineLoop.GetField(progression, "_unlockedUpgrades");
        unlocked.Add(UnlockType.Heater);
        unlocked.Add(UnlockType.CustomizationMachine);
    }

    /// <summary>
    /// Returns the first T under Root, inactive ones included. Only when none exists is a new
    /// object with that name created under Managers.
    /// </summary>
    private T PuManager<T>(string name) where T : Component =>
        Root.GetComponentsInChildren<T>(true).FirstOrDefault() ?? Add(name, _puManagers).AddComponent<T>();

    /// <summary>
    /// Every item data built here passes through ItemDatabase under its Guid. A second call for the
    /// same id overwrites the entry rather than adding another.
    /// </summary>
    private ItemData PuItemData(string id)
    {
        ItemData data = SceneItems.Data(id);
        ItemDatabase.Entries[data.Guid] = data;
        return data;
    }

    /// <summary>An interaction asset: the given action for the given item in hand.</summary>
    private static InteractionInfo PuInteractions(params (ItemData inHand, IAction action, InteractionType key)[] entries)
    {
        // Entries with the same held item share one list under that key. For example, two entries
        // keyed by the empty hand give one key whose list holds two interactions. Each entry gets
        // its own Interaction asset with a single key.
        var info = ScriptableObject.CreateInstance<InteractionInfo>();
        foreach (var entry in entries)
        {
            var interaction = ScriptableObject.CreateInstance<Interaction>();
            interaction.InteractionKeys = new List<InteractionType> { entry.key };
            interaction.Action = entry.action;
            if (!info.Interactions.TryGetValue(entry.inHand, out var list))
                info.Interactions[entry.inHand] = list = new List<Interaction>();
            list.Add(interaction);
        }
        return info;
    }

    /// <summary>What the player can look at on a machine: its data, actions and info rows.</summary>
    private static ItemDataContainer PuData(GameObject go, ItemData data, InteractionInfo info)
    {
        // Besides the data and the interaction asset, the object gets ItemDetectable, as every
        // machine part built through here does.
        var container = go.AddComponent<ItemDataContainer>();
        container.ItemData = data;
        Set(container, "_interactionInfo", info);
        go.AddComponent<ItemDetectable>();
        return container;
    }

    private static BoxCollider PuBox(GameObject go, Vector3 size)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }

    private static TextMeshPro PuLabel(GameObject parent)
    {
        // SetParent with false keeps the label's local position at zero, so it sits at the
        // parent's origin.
        var label = new GameObject("Label");
        label.transform.SetParent(parent.transform, false);
        return label.AddComponent<TextMeshPro>();
    }

    /// <summary>A hand control: its own locator, collider, save service and use action.</summary>
    private T PuControl<T>(string name, GameObject parent, Vector3 localPosition) where T : MachineElementController
    {
        // The controller moves a child "Handle" rather than the control object itself. The
        // control's name serves three roles: its save guid, the id of its item data, and the
        // object name. Only the empty hand uses it, via the primary interaction, and it has a 0.3
        // m collider box.
        GameObject go = Add(name, parent);
        go.transform.localPosition = localPosition;
        go.AddComponent<ServiceLocator>();
        var control = go.AddComponent<T>();
        Set(control, "_controllerTransform", Add("Handle", go).transform);
        Set(control, "_controllerSensitivity", 1f);
        Set(go.AddComponent<MachineElementControllerSaveService>(), "_guid", name);
        var use = go.AddComponent<UseMachineElementAction>();
        // Both events are created here so that neither is left unassigned on a component added in
        // code.
        use.AvailableAction = new UnityEvent<ReferenceValue<bool>>();
        use.OnUseActions = new UnityEvent();
        PuData(go, PuItemData(name), PuInteractions((_puEmptyHand, use, InteractionType.PrimaryInteraction)));
        Set(go.AddComponent<ShowControllerInfo>(), "_controller", control);
        PuBox(go, new Vector3(0.3f, 0.3f, 0.3f));
        return control;
    }

    /// <summary>
    /// A gauge with a needle child and a text label at its origin. It shows two decimal places and
    /// has the maximum given; the distributor below uses 2 and 1.
    /// </summary>
    private BarometerController PuBarometer(string name, GameObject parent, Vector3 localPosition, float maxValue)
    {
        GameObject go = Add(name, parent);
        go.transform.localPosition = localPosition;
        var barometer = go.AddComponent<BarometerController>();
        Set(barometer, "_indicator", Add("Needle", go).transform);
        Set(barometer, "_valueText", PuLabel(go));
        Set(barometer, "_decimalPlaces", DecimalPlaces.Two);
        Set(barometer, "_maxValue", maxValue);
        PuBox(go, new Vector3(0.3f, 0.3f, 0.1f));
        return barometer;
    }

    /// <summary>
    /// The heater's own box is 1 m and raised 0.5 so it stands on the floor. The valve turns
    /// through 360 and is the main controller. The lever turns through 90 and cannot be used while
    /// the heater works.
    /// </summary>
    private Heater PuBuildHeater(Vector3 position)
    {
        GameObject go = Add("Steam Heater");
        go.transform.position = position;
        go.AddComponent<ServiceLocator>();
        var heater = go.AddComponent<Heater>();
        var unlock = go.AddComponent<Unlockable>();
        PuBox(go, new Vector3(1f, 1f, 1f)).center = new Vector3(0f, 0.5f, 0f);
        var upgrade = go.AddComponent<UseUpgradeModuleAction>();

        var valve = PuControl<ValveController>("Steam Valve", go, new Vector3(-0.4f, 1.45f, 0.6f));
        Set(valve, "_workingRangeAngle", 360);
        Set(valve, "_machine", heater);
        var lever = PuControl<LeverController>("Heater Lever", go, new Vector3(-0.4f, 1.45f, -0.6f));
        Set(lever, "_workingRangeAngle", 90);
        Set(lever, "_machine", heater);
        Set(lever, "_usableWhenMachineIsWorking", false);
        // The distributor's valve later takes this same controller from heater.MainController.
        heater.MainController = valve;

        // Wear: two screws that start tight (no wear); a few seconds of work wear the heater through.
        var maintenance = go.AddComponent<MaintenanceController>();
        GameObject screws = Add("Screws", go);
        Set(maintenance, "_maintenanceElementsParent", screws);
        Set(maintenance, "_damageInterval", 1f);
        Set(maintenance, "_damageModifier", 0.5f);
        // The list is built with 0 and one entry: Optimal maps to 1, and every other power level
        // keeps the 0.
        Set(maintenance, "_powerLevelModifiers", new EnumValueList<PowerLevelStatus, float>(0f) { { PowerLevelStatus.Optimal, 1f } });
        var wrenchData = PuItemData("Wrench");
        var screwObjects = new List<GameObject>();
        // Two screws, 0.35 to each side of center at height 1.2, on the heater's front face at z =
        // 0.6.
        foreach (var (name, x) in new[] { ("Heater Screw A", -0.35f), ("Heater Screw B", 0.35f) })
        {
            GameObject screw = Add(name, screws);
            screw.transform.localPosition = new Vector3(x, 1.2f, 0.6f);
            screw.AddComponent<ServiceLocator>();
            var element = screw.AddComponent<MaintenanceElement>();
            // Range 0 to 1 with the current value at 0; the processing heater's half-loose screw
            // uses 0.5 in this place.
            element.Value = new ClampedValue(0f, 1f, 0f);
            Set(element, "_pivot", Add("Pivot", screw).transform);
            Set(element, "_boxCollider", PuBox(screw, new Vector3(0.15f, 0.15f, 0.15f)));
            element.AnimationTarget = screw.transform;
            var use = screw.AddComponent<UseManualControllerAction>();
            use.AvailableAction = new UnityEvent<ReferenceValue<bool>>();
            use.OnUseActions = new UnityEvent();
            // Unlike the hand controls, a screw answers only to the wrench in hand, not to the
            // empty hand.
            PuData(screw, PuItemData(name), PuInteractions((wrenchData, use, InteractionType.PrimaryInteraction)));
            screw.AddComponent<ShowObjectInfo>();
            screwObjects.Add(screw);
        }
        Set(heater, "_maintenanceController", maintenance);

        // Steam puffs while the heater works.
        GameObject steam = Add("Steam", go);
        var generator = steam.AddComponent<SteamFartGenerator>();
        // VisualEffect is added to the puff prefab and then looked up again, so the generator gets
        // that same component.
        GameObject puff = Prefab("Steam Puff");
        puff.AddComponent<VisualEffect>();
        Set(generator, "_steamFartVFX", puff.GetComponent<VisualEffect>());
        Set(generator, "_fartParent", steam.transform);
        // The puffs and their spawn points both use the Steam object. It holds a single
        // SteamFartPoint.
        Set(generator, "_fartPointsParent", steam.transform);
        Set(generator, "_vfxProperties", new List<StringFloatPair>());
        Add("Steam Point", steam).AddComponent<SteamFartPoint>();
        Set(heater, "_steamFartGenerator", generator);
        Set(heater, "_showSteamFarts", true);

        // A digital thermometer that an upgrade module installs.
        GameObject thermometerSlot = Add("Thermometer Slot", go);
        // The slot's Unlockable activates the thermometer child under HeaterDigitalThermometer,
        // the same unlock type the module below carries.
        var thermometerUnlock = thermometerSlot.AddComponent<Unlockable>();
        GameObject thermometer = Add("Digital Thermometer", thermometerSlot);
        thermometer.transform.localPosition = new Vector3(0f, 1.2f, 0f);
        Set(thermometerUnlock, "_unlockType", UnlockType.HeaterDigitalThermometer);
        Set(thermometerUnlock, "_visualsToActivate", new List<GameObject> { thermometer });

        var moduleData = PuItemData("Thermometer Module");
        // The heater answers only to the thermometer module in hand, through the upgrade action.
        PuData(go, PuItemData("Steam Heater"), PuInteractions((moduleData, upgrade, InteractionType.PrimaryInteraction)));
        go.AddComponent<ShowObjectInfo>();
        // Stored for PuBuildWrench and PuBuildModule, which run after this method and read them.
        _puModuleData = moduleData;
        _puWrenchData = wrenchData;

        Set(unlock, "_unlockType", UnlockType.Heater);
        // The heater itself is listed too, so it takes its unlocked state whichever wakes first.
        Set(unlock, "_visualsToActivate", new List<GameObject>(screwObjects) { go });
        return heater;
    }

    /// <summary>
    /// Both fields stay null until PuBuildHeater runs.
    /// </summary>
    private ItemData _puModuleData;
    private ItemData _puWrenchData;

    /// <summary>
    /// The main gauge on the distributor reads up to 2. A second gauge, reading up to 1, is placed
    /// on the heater above its valve. The distributor drives a single Valve, a plain object rather
    /// than a component.
    /// </summary>
    private void PuBuildDistributor(Vector3 position, Heater heater)
    {
        GameObject go = Add("Power Distributor");
        go.transform.position = position;
        go.AddComponent<ServiceLocator>();
        var distributor = go.AddComponent<PowerDistributor>();
        Set(distributor, "_minPowerConsumption", 0f);
        PuBox(go, new Vector3(0.6f, 1f, 0.4f)).center = new Vector3(0f, 0.5f, 0f);
        var mainGauge = PuBarometer("Main Barometer", go, new Vector3(0f, 1.3f, 0.3f), 2f);
        var valveGauge = PuBarometer("Valve Barometer", heater.gameObject, new Vector3(-0.4f, 1.8f, 0.6f), 1f);
        var valve = new Valve();
        Set(valve, "_maxPower", 1f);
        // This is the Steam Valve built in PuBuildHeater; the heater must be built before this
        // call.
        Set(valve, "_controller", heater.MainController);
        Set(valve, "_barometer", valveGauge);
        Set(valve, "_machine", heater);
        Set(distributor, "_valves", new List<Valve> { valve });
        Set(distributor, "_barometerController", mainGauge);
    }

    /// <summary>The wrench: an item the player picks up and turns on a screw.</summary>
    private void PuBuildWrench(Vector3 position)
    {
        GameObject go = Add("Wrench");
        go.transform.position = position;
        // The wrench's data comes from PuBuildHeater, where the screws were keyed by the same
        // object.
        PuPickable(go, _puWrenchData, new Vector3(0.3f, 0.1f, 0.1f));
        var tool = go.AddComponent<MaintenanceToolController>();
        Set(tool, "_controllerTransform", Add("Handle", go).transform);
        Set(tool, "_controllerSensitivity", 1f);
        // The tool moves its own "Handle" child, with sensitivity and progress value both 1.
        Set(tool, "_progressControllerValue", 1f);
    }

    /// <summary>
    /// Pickup works only with the empty hand. The item can be dropped, but it gets no
    /// PutDownAction. The Rigidbody is added after SceneItems.Item has set up the item.
    /// </summary>
    private void PuPickable(GameObject go, ItemData data, Vector3 size)
    {
        var pickup = go.AddComponent<PickupAction>();
        go.AddComponent<DropAction>();
        SceneItems.Item(go, data, PuInteractions((_puEmptyHand, pickup, InteractionType.PrimaryInteraction)), size);
        go.AddComponent<Rigidbody>();
    }

    /// <summary>An upgrade module for the heater's analog thermometer, lying on the table.</summary>
    private void PuBuildModule(Vector3 position)
    {
        GameObject go = Add("Thermometer Module");
        go.transform.position = position;
        PuPickable(go, _puModuleData, new Vector3(0.2f, 0.1f, 0.2f));
        // The module unlocks HeaterDigitalThermometer, the type the heater's thermometer slot
        // waits for. It is not one-time use.
        var module = go.AddComponent<UpgradeModuleForMachine>();
        Set(module, "_unlockType", UnlockType.HeaterDigitalThermometer);
        Set(module, "_isOneTimeUse", false);
    }

    /// <summary>A spare press form with set chocolate left in it, to be cleaned by hand.</summary>
    private void PuBuildDirtyForm(Vector3 position)
    {
        GameObject go = Add("Dirty Form");
        go.transform.position = position;
        go.AddComponent<ServiceLocator>();
        // Cleaning works with the empty hand through the primary interaction. The OnCleaned event
        // is created here so it is never unassigned.
        var clean = go.AddComponent<CleanAction>();
        clean.OnCleaned = new UnityEvent();
        PuData(go, PuItemData("Dirty Form"), PuInteractions((_puEmptyHand, clean, InteractionType.PrimaryInteraction)));
        go.AddComponent<ShowObjectInfo>();
        PuBox(go, new Vector3(0.5f, 0.1f, 0.4f));
        var form = go.AddComponent<PressForm>();
        // The form holds 30 of a possible 100, matching the leftover's amount below.
        form.Amount = new ReferenceValue<int>(30, true, 0, 100);
        form.IngredientsParameters = new ObservableList<IngredientParameters>();
        // GetUninitializedObject skips the constructor, so every field not assigned here keeps its
        // default of null or zero. That is why the inner list and the parameters array are set
        // explicitly.
        var leftover = (IngredientParameters)RuntimeHelpers.GetUninitializedObject(typeof(IngredientParameters));
        leftover.Type = IngredientType.Chocolate;
        leftover.UseType = IngredientUseType.BasicIngredient;
        leftover.Quality = IngredientQuality.Basic;
        leftover.Consistency = Consistency.Fine;
        leftover.PhysicalForm = PhysicalForm.Solid;
        leftover.Amount = new ReferenceValue<int>(30, false, 0, 1000);
        leftover.PortionSize = 10;
        // The temperature starts at 20, the bottom of its 20 to 200 range, which is also the
        // form's default temperature.
        leftover.Temperature = new ReferenceValue<float>(20f, false, 20f, 200f);
        leftover.IngredientsInside = new ObservableList<IngredientParameters>();
        Set(leftover, "Parameters", new IParameter[0]);
        form.IngredientsParameters.Add(leftover);
        form.IgnoreReasons = new List<FailureReason>();
        form.DefaultTemperature = 20f;
        form.NormalizingInterval = 1f;
    }

    /// <summary>
    /// The customization machine: pulling its handle opens the window whose arrows restyle the
    /// wall; accepting charges the basket.
    /// </summary>
    private void PuBuildCustomization(Vector3 position)
    {
        // The wall and its three styles: the default it has, a cheap one and one over the funds.
        GameObject wall = Add("Customizable Wall");
        // The wall stands 1.5 m to the left and 1.5 m behind the machine, measured along x and z.
        wall.transform.position = position + new Vector3(-1.5f, 0f, -1.5f);
        var storage = ScriptableObject.CreateInstance<MaterialStorage>();
        foreach (var (type, price) in new[] { (MaterialType.Default, 0), (MaterialType.Style1, 300), (MaterialType.Style2, 5000) })
        {
            // Each style gets one material named after its type, with a 1 × 1 texture.
            var material = new Material((Shader)null) { name = type.ToString(), mainTexture = new Texture2D(1, 1) };
            storage.MaterialDatasCollection.Add(new MaterialData { MaterialType = type, Materials = new[] { material }, Price = price });
        }
        // The wall first shows entry 0, the Default style, because Default comes first in the
        // array.
        wall.AddComponent<MeshRenderer>().sharedMaterial = storage.MaterialDatasCollection[0].Materials[0];
        var container = wall.AddComponent<CustomizationContainer>();
        Set(container, "_materialStorage", storage);
        var customizable = wall.AddComponent<Customizable>();
        Set(customizable, "_materialContainer", container);
        Set(customizable, "_room", Room.Warehouse);
        Set(customizable, "_customizableObjectType", CustomizableObjectType.Wall);
        Set(customizable, "_parts", new List<CustomParts>());
        customizable.CustomizationGuid = "Customizable Wall";

        GameObject cameras = Add("Customization Cameras");
        var brains = cameras.AddComponent<CustomizationBrainsController>();
        GameObject brainsRoot = Add("Brains", cameras);
        // The camera object starts inactive. Its single free-look camera serves every room and the
        // wall type alike.
        brainsRoot.SetActive(false);
        var freeLook = brainsRoot.AddComponent<Cinemachine.CinemachineFreeLook>();
        Set(brains, "_cameraBrains", brainsRoot);
        Set(brains, "_camerasForRooms", new List<RoomsCameras> { new RoomsCameras { Room = Room.AllRooms, Brain = freeLook } });
        Set(brains, "_camerasForObjects", new List<ObjectCameras> { new ObjectCameras { Object = CustomizableObjectType.Wall, Brain = freeLook } });
        var manager = PuManager<CustomizationManager>("CustomizationManager");
        Set(manager, "_customizationBrainsController", brains);
        // The manager's only room entry is AllRooms, whose only object to customize is this wall.
        Set(manager, "_roomsDatabase", new List<RoomsDatabase> { new RoomsDatabase { Room = Room.AllRooms, ObjectsToCustomize = new List<Customizable> { customizable } } });
        Set(manager, "_objectPrices", new List<CustomObjectPrice>());
        Set(manager, "_blockedRooms", new List<Room>());

        GameObject go = Add("Customization Machine");
        go.transform.position = position;
        go.AddComponent<ServiceLocator>();
        var machine = go.AddComponent<CustomizationMachine>();
        Set(machine, "_minPowerConsumption", 0f);
        // The machine stays locked until CustomizationMachine is unlocked; BuildPowerAndUpkeep
        // adds that type to the progression manager.
        Set(go.AddComponent<Unlockable>(), "_unlockType", UnlockType.CustomizationMachine);
        PuBox(go, new Vector3(1f, 1f, 1f)).center = new Vector3(0f, 0.5f, 0f);
        Set(machine, "_customizationMachineUIPrefab", PuCustomizationWindow());
        var handle = PuControl<PushPullController>("Customization Handle", go, new Vector3(0.6f, 1.2f, 0.3f));
        Set(handle, "_machine", machine);
        var pulled = new UnityEvent();
        // Pulling the handle far enough raises this event, which calls the machine's OnStart by
        // its method name. With _backToPosition set, the handle then returns.
        pulled.AddPersistentListener(machine, nameof(CustomizationMachine.OnStart));
        Set(handle, "OnActivationValueReached", pulled);
        Set(handle, "_backToPosition", true);
    }

    private CustomizationMachineView PuCustomizationWindow()
    {
        GameObject prefab = Prefab("Customization Window");
        // The window prefab is kept inactive, along with the warning and the announcement inside
        // it.
        prefab.SetActive(false);
        var view = prefab.AddComponent<CustomizationMachineView>();
        // Creates a child of the given parent, or of the prefab when none is given. The child
        // keeps its local position at zero.
        GameObject Child(string name, GameObject parent = null)
        {
            var child = new GameObject(name);
            child.transform.SetParent((parent ?? prefab).transform, false);
            return child;
        }
        TMPro.TextMeshProUGUI Text(string name) => Child(name).AddComponent<TMPro.TextMeshProUGUI>();
        Set(view, "_priceText", Text("Price"));
        Set(view, "_currencyPriceText", Text("Price Currency"));
        Set(view, "_fundsText", Text("Funds"));
        Set(view, "_currencyFundsText", Text("Funds Currency"));
        GameObject warning = Child("Warning");
        warning.SetActive(false);
        Set(view, "_warningPanel", warning.transform);
        GameObject announcement = Child("Reputation Announcement");
        announcement.SetActive(false);
        Set(view, "_reputationAnnouncement", announcement.transform);
        Set(view, "_reputationStars", new List<ReputationStar>());

        // Each button calls the named method on its target when clicked, wired by method name.
        UnityEngine.UI.Button Button(string name, GameObject parent, Object target, string method)
        {
            var button = Child(name, parent).AddComponent<UnityEngine.UI.Button>();
            button.onClick.AddPersistentListener(target, method);
            return button;
        }
        var accept = Button("Accept", prefab, view, nameof(CustomizationMachineView.AcceptedButton));
        // The Accept button carries its own blocker, which the view holds as its accept blocker.
        var blocker = accept.gameObject.AddComponent<ButtonBlocker>();
        Set(blocker, "_button", accept);
        Set(view, "_acceptBlocker", blocker);
        Button("Back", prefab, view, nameof(CustomizationMachineView.BackButton));

        GameObject panelObject = Child("Selection Panel");
        var panel = panelObject.AddComponent<SelectionPanel>();
        // A single switch, of type ColorObject, in the selection panel. Its left and right arrows
        // call its own PressLeftArrow and PressRightArrow.
        GameObject switchObject = Child("Style", panelObject);
        var styleSwitch = switchObject.AddComponent<SelectionSwitch>();
        Set(styleSwitch, "_selectionPanel", panel);
        Set(styleSwitch, "_switchType", SwitchType.ColorObject);
        Set(styleSwitch, "_text", Child("Style Name", switchObject).AddComponent<TMPro.TextMeshProUGUI>());
        Set(styleSwitch, "_arrowLeft", Button("Left", switchObject, styleSwitch, nameof(SelectionSwitch.PressLeftArrow)).gameObject);
        Set(styleSwitch, "_arrowRight", Button("Right", switchObject, styleSwitch, nameof(SelectionSwitch.PressRightArrow)).gameObject);
        Set(styleSwitch, "_image", Child("Style Image", switchObject));
        return view;
    }
}
