// The engine's part: the forming area (press with forms and filling spot, icing, packaging and testing machines), as the scene and its prefabs set them.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using NobleConnection.ClampedValues;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class FactoryScene
{
    /// <summary>
    /// Empty-hand item data, looked up once in BuildForming. It is the key for every interaction
    /// that needs a free hand: hand controls, buttons, pickables and cleaning the filling spot. The
    /// helpers below read it, so BuildForming assigns it before any of them run.
    /// </summary>
    private EmptyHand _formingEmptyHand;
    /// <summary>
    /// The "All" item data. As an interaction key it lets a held item of any kind trigger the part.
    /// As an allowed-list or animation entry it stands for any item. It is also the fallback when
    /// no object named "Syringe" is found.
    /// </summary>
    private ItemData _formingAnyItem;
    /// <summary>
    /// Both are assigned by FinalProductPrefab. _barData is the only allowed item of the icing area
    /// and the packing area, so FinalProductPrefab has to run before BuildIcingMachine and
    /// BuildPackagingMachine.
    /// </summary>
    private ItemData _barData, _packedBarData;

    /// <summary>
    /// The press stands at (0, 0, 6.5) with its forms on top and the filling spot behind them, the
    /// icing machine at (3, 0, 7), the packaging machine at (-3, 0, 7), the testing machine at (6, 0, 6).
    /// </summary>
    partial void BuildForming()
    {
        // Reuses a Managers object that another area's build has already put under the root, so
        // the two areas share one parent whichever builds first.
        GameObject managers = Root.transform.Find("Managers")?.gameObject ?? Add("Managers");
        // A type is added only if no component under the root (inactive ones included, through the
        // true argument) is of that type or a subclass. For example, if a PowerManager already
        // exists, only the other five types can be added here, each on its own child named after
        // the type.
        foreach (System.Type type in new[] { typeof(NotificationsSystem), typeof(StatsManager), typeof(MachinesManager), typeof(ProgressionManager), typeof(WindowManager), typeof(PowerManager) })
            if (Root.GetComponentsInChildren<Component>(true).All(component => !type.IsInstanceOfType(component)))
                Add(type.Name, managers).AddComponent(type);
        // The furnace's power line: built here only while the power area has not built it.
        if (Root.GetComponentsInChildren<PowerDistributor>(true).Length == 0)
        {
            // The distributor object also carries a ServiceLocator and the gauge, so everything
            // built here stays on one object.
            GameObject distributorObject = Add("PowerDistributor");
            distributorObject.AddComponent<ServiceLocator>();
            var distributor = distributorObject.AddComponent<PowerDistributor>();
            var gauge = distributorObject.AddComponent<BarometerController>();
            // The gauge's text sits on the distributor object itself, and its needle is a child
            // transform. The distributor reaches the gauge through _barometerController.
            Set(gauge, "_valueText", distributorObject.AddComponent<TextMeshPro>());
            Set(gauge, "_indicator", Add("PowerGaugeNeedle", distributorObject).transform);
            Set(distributor, "_barometerController", gauge);
        }

        // The machines, the press shape and the nozzle the factory starts with, as the progression's list holds them from the editor.
        var unlocked = (HashSet<UnlockType>)EngineLoop.GetField(Root.GetComponentsInChildren<ProgressionManager>(true).First(), "_unlockedUpgrades");
        foreach (UnlockType type in new[] { UnlockType.Press, UnlockType.PressFormShapeRectangle, UnlockType.FormingPressFillingSpots, UnlockType.ToppingMachine, UnlockType.IcingNozzleCircle, UnlockType.PackagingMachine })
            unlocked.Add(type);

        // Both lookups must come before the Build calls below, because FormingHandControl,
        // FormingButton, FormingPickable and FormingDropTarget read these fields.
        _formingEmptyHand = SceneItems.Data<EmptyHand>("EmptyHand");
        _formingAnyItem = SceneItems.Data("All");
        // The bar prefab is made first: it assigns _barData, which the icing and packaging drop
        // targets use as their allowed item, and BuildPress hands it to each form as the product
        // it spawns.
        FinalProduct bar = FinalProductPrefab();
        // BuildPress also builds the filling spot, which every press form links to.
        BuildPress(bar);
        BuildIcingMachine();
        BuildPackagingMachine();
        BuildTestingMachine();
    }

    /// <summary>A scene variant whose progression list lacks that upgrade from the start.</summary>
    public void WithoutUpgrade(UnlockType type) =>
        ((HashSet<UnlockType>)EngineLoop.GetField(Root.GetComponentsInChildren<ProgressionManager>(true).First(), "_unlockedUpgrades")).Remove(type);

    /// <summary>A scene variant whose icing container holds that much icing.</summary>
    public void WithIcing(int grams)
    {
        // Takes the first IcingContainer under the root, which is the one BuildIcingMachine places
        // beside the machine.
        var container = Root.GetComponentsInChildren<IcingContainer>(true).First();
        // The chained assignment writes grams to the first ingredient's amount and then the same
        // value to the container's total, so the two stay equal, as BuildIcingMachine leaves them
        // at 50 and 50. The ingredient list must hold at least one entry; BuildIcingMachine adds
        // exactly one.
        container.Amount.Value = container.IngredientsParameters[0].Amount.Value = grams;
    }

    /// <summary>
    /// Creates a named object at a world position with a BoxCollider of the given size. The
    /// collider's center stays at the object's origin, so a part at y 0.6 with height 1.2 spans y 0
    /// to 1.2.
    /// </summary>
    private GameObject FormingPart(string name, Vector3 position, Vector3 size, GameObject parent = null)
    {
        GameObject go = Add(name, parent);
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    /// <summary>A machine's body: its locator and unlock, as the machine prefabs hold them.</summary>
    private T FormingMachine<T>(string name, Vector3 position, Vector3 size, UnlockType unlockType, float workDuration) where T : Machine
    {
        // The body is a root-level part, and its ServiceLocator, machine component and Unlockable
        // all go on that one object.
        GameObject go = FormingPart(name, position, size);
        go.AddComponent<ServiceLocator>();
        T machine = go.AddComponent<T>();
        Set(go.AddComponent<Unlockable>(), "_unlockType", unlockType);
        // The duration is truncated to int, so 2.5 would become 2; every caller here passes a
        // whole number.
        Set(machine, "_defaultWorkDuration", (int)workDuration);
        // Each call builds a new modifier list, so editing one machine's modifiers never changes
        // another machine.
        Set(machine, "_powerLevelModifiers", new EnumValueList<PowerLevelStatus, float>(0f)
            { { PowerLevelStatus.Optimal, 1f }, { PowerLevelStatus.Suboptimal, 1.5f }, { PowerLevelStatus.Overload, 0.8f }, { PowerLevelStatus.Critical, 0.6f } });
        return machine;
    }

    /// <summary>
    /// Adds a machine element with a fresh ClampedValue(0, 1, 0), one per control so no two
    /// controls share a value, and points it at its machine. It adds no interaction, so the player
    /// cannot grab a control made only by this method.
    /// </summary>
    private static T FormingControl<T>(GameObject go, Machine machine) where T : MachineElement
    {
        T control = go.AddComponent<T>();
        control.Value = new ClampedValue(0, 1, 0);
        Set(control, "_machine", machine);
        return control;
    }

    /// <summary>A control the player turns by hand: look at it, hold Interaction and move the view.</summary>
    private T FormingHandControl<T>(string name, Vector3 position, Machine machine) where T : MachineElementController
    {
        // The control is a child of the machine's object, so it moves with the machine body.
        GameObject go = Add(name, machine.gameObject);
        go.transform.position = position;
        T control = FormingControl<T>(go, machine);
        // The handle is an empty child that serves as the control's _controllerTransform.
        Set(control, "_controllerTransform", Add("Handle", go).transform);
        Set(control, "_controllerSensitivity", 1f);
        Set(control, "_workingRangeAngle", 45);
        // The control's name doubles as its save guid, so two controls with the same name would
        // share saved state. PressLever, PressHatch, IcingLever and PackagingLever are all
        // distinct.
        Set(go.AddComponent<MachineElementControllerSaveService>(), "_guid", name);
        var use = go.AddComponent<UseMachineElementAction>();
        // Only the empty-hand key gets an interaction, so a player holding an item cannot turn the
        // control. The control's own item data is looked up by its name, and its pick box is 0.2
        // by 0.4 by 0.2.
        SceneItems.Item(go, SceneItems.Data(name), SceneItems.Info((_formingEmptyHand, SceneItems.Interaction(use, InteractionType.PrimaryInteraction))), new Vector3(0.2f, 0.4f, 0.2f));
        Set(go.AddComponent<ShowControllerInfo>(), "_controller", control);
        return control;
    }

    /// <summary>A part the player presses: the scene's use event calls the machine.</summary>
    private void FormingButton(string name, Vector3 position, GameObject parent, Object target, string method)
    {
        // The MachinePart marks this object as part of a machine; the use action on the same
        // object fires the listener added below.
        GameObject go = Add(name, parent);
        go.transform.position = position;
        go.AddComponent<MachinePart>();
        var use = go.AddComponent<UseMachinePartAction>();
        // The listener names the target method as a string. A renamed method would silently lose
        // the link, which is why every caller passes nameof.
        use.OnUseActions.AddPersistentListener(target, method);
        Interaction interaction = SceneItems.Interaction(use, InteractionType.PrimaryInteraction);
        // The same interaction is registered for the empty hand and for any held item, so the
        // button works whatever the player holds.
        SceneItems.Item(go, SceneItems.Data(name), SceneItems.Info((_formingEmptyHand, interaction), (_formingAnyItem, interaction)), Vector3.one * 0.2f);
    }

    /// <summary>A place a held item is set on: the drop action, the slot it is carried to and the save service that keeps the item there.</summary>
    private T FormingDropTarget<T>(string name, Vector3 position, Vector3 size, GameObject parent, params ItemData[] allowed) where T : DropItemTarget
    {
        // Any held item can trigger the drop action. Whether the item is actually accepted depends
        // on the allowed list given to the target below.
        GameObject go = Add(name, parent);
        go.transform.position = position;
        var drop = go.AddComponent<DropItemOnTargetAction>();
        SceneItems.Item(go, SceneItems.Data(name), SceneItems.Info((_formingAnyItem, SceneItems.Interaction(drop, InteractionType.PrimaryInteraction))), size);
        GameObject slot = Add($"{name} Slot", go);
        // The slot sits size.y above the target's origin in local space. For the Tool Stand, with
        // size.y 0.1, it is 0.1 above the stand.
        slot.transform.localPosition = new Vector3(0f, size.y, 0f);
        var slots = go.AddComponent<AnimationsContainer>();
        // A single animation entry, keyed by the any-item data, carries every accepted item to the
        // same slot.
        Set(slots, "_targetsForAnimation", new List<TargetsForAnimation> { new TargetsForAnimation { target = slot.transform, item = _formingAnyItem } });
        T target = go.AddComponent<T>();
        Set(target, "_animationsContainer", slots);
        // The params array becomes the allowed list. A call with no items would give an empty
        // list.
        Set(target, "_itemsAllowed", allowed.ToList());
        // The guid is the name plus " Target", for example "PackingArea Target", so target names
        // must be unique for their saves to stay apart.
        Set(go.AddComponent<DropItemTargetSaveService>(), "_guid", $"{name} Target");
        return target;
    }

    /// <summary>
    /// Places a loose item at root level that can be picked up, put down and dropped. Both an empty
    /// hand and any held item reach the pickup.
    /// </summary>
    private ServiceLocator FormingPickable(string name, Vector3 position, ItemData data)
    {
        GameObject item = Add(name);
        item.transform.position = position;
        var pickup = item.AddComponent<PickupAction>();
        item.AddComponent<PutDownAction>();
        item.AddComponent<DropAction>();
        var interaction = SceneItems.Interaction(pickup, InteractionType.PrimaryInteraction);
        // Registers the data by its Guid; the indexer overwrites an earlier entry with the same
        // Guid instead of throwing.
        ItemDatabase.Entries[data.Guid] = data;
        // Returns the ServiceLocator that SceneItems.Item gives back. Callers then add containers
        // and save services to its gameObject.
        return SceneItems.Item(item, data, SceneItems.Info((_formingEmptyHand, interaction), (_formingAnyItem, interaction)), Vector3.one * 0.2f);
    }

    /// <summary>Ingredient parameters as the scene file holds them: deserialized, their constructor not run.</summary>
    private static IngredientParameters FormingIngredient(IngredientType type, IngredientUseType useType, int amount)
    {
        // GetUninitializedObject runs neither the constructor nor any field initializers. Every
        // field the game reads must therefore be set here, or it stays null or zero.
        var parameters = (IngredientParameters)RuntimeHelpers.GetUninitializedObject(typeof(IngredientParameters));
        parameters.Type = type;
        parameters.UseType = useType;
        parameters.Quality = IngredientQuality.Basic;
        parameters.Consistency = Consistency.Fine;
        parameters.PhysicalForm = PhysicalForm.Liquid;
        // Each ingredient gets its own ReferenceValue and its own ObservableList, so ingredients
        // never share amounts or contents.
        parameters.Amount = new ReferenceValue<int>(amount, false, 0, 1000);
        parameters.PortionSize = 10;
        parameters.Temperature = new ReferenceValue<float>(30f, false, 20f, 200f);
        parameters.IngredientsInside = new ObservableList<IngredientParameters>();
        // An empty parameter array; the jug's chocolate replaces it with a ChocolateType parameter
        // after this call.
        Set(parameters, "Parameters", new IParameter[0]);
        return parameters;
    }

    /// <summary>
    /// Resets a container to hold nothing, with the given capacity as its bound. Callers that
    /// pre-fill it add an ingredient and then set Amount.Value to match, as the jug does with 300
    /// and the icing container with 50.
    /// </summary>
    private static void FormingContainer(IngredientContainer container, int capacity)
    {
        // Each call creates a new Amount and a new ingredient list, so containers never share
        // them.
        container.Amount = new ReferenceValue<int>(0, true, 0, capacity);
        container.IngredientsParameters = new ObservableList<IngredientParameters>();
        container.CanBeFilledByOtherContainer = true;
        container.CanPourIntoAnotherContainer = true;
        container.IgnoreReasons = new List<FailureReason>();
        container.DefaultTemperature = 20f;
        container.NormalizingInterval = 1f;
    }

    /// <summary>
    /// Builds the bar prefab that each press form spawns.
    /// </summary>
    private FinalProduct FinalProductPrefab()
    {
        GameObject prefab = Prefab("Pressed Bar");
        prefab.AddComponent<ItemServiceLocator>();
        prefab.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.05f, 0.2f);
        var pickup = prefab.AddComponent<PickupAction>();
        prefab.AddComponent<PutDownAction>();
        prefab.AddComponent<DropAction>();
        prefab.AddComponent<ItemDetectable>();
        prefab.AddComponent<ShowObjectInfo>();
        prefab.AddComponent<EPOOutline.Outlinable>();
        Set(prefab.AddComponent<VisualItemService>(), "_model", prefab);
        // Also stores both item datas in the fields the icing and packaging drop targets read
        // later.
        var data = _barData = SceneItems.Data("Chocolate Bar");
        var packed = _packedBarData = SceneItems.Data("Packed Chocolate Bar");
        // Both bar datas are registered by Guid, the packed one as well, so a bar can be found in
        // the database in either state.
        ItemDatabase.Entries[data.Guid] = data;
        ItemDatabase.Entries[packed.Guid] = packed;
        var container = prefab.AddComponent<ItemDataContainer>();
        container.ItemData = data;
        Set(container, "_interactionInfo", SceneItems.WithDrop(prefab, SceneItems.Info((SceneItems.Data<EmptyHand>("EmptyHand"), SceneItems.Interaction(pickup, InteractionType.PrimaryInteraction)))));
        var product = prefab.AddComponent<FinalProduct>();
        Set(product, "IngredientParameters", FormingIngredient(IngredientType.ChocolateBar, IngredientUseType.FinalProduct, 0));
        Set(product, "_itemDataContainer", container);
        // Pairs the default ChocolateType and Milk (the type set on the jug's chocolate) each with
        // the plain bar for false and the packed bar for true.
        Set(product, "_itemDatas", new List<EnumObjectState<ChocolateType, ItemData, bool>>
        {
            new EnumObjectState<ChocolateType, ItemData, bool>(default, data, false), new EnumObjectState<ChocolateType, ItemData, bool>(default, packed, true),
            new EnumObjectState<ChocolateType, ItemData, bool>(ChocolateType.Milk, data, false), new EnumObjectState<ChocolateType, ItemData, bool>(ChocolateType.Milk, packed, true)
        });
        product.Rigidbody = prefab.AddComponent<Rigidbody>();
        // Each of the five transform fields gets an empty child named without the leading
        // underscore ("_models" becomes "models"). Passing false to SetParent leaves the child at
        // the prefab's local origin.
        foreach (string part in new[] { "_models", "_shapesContent", "_baseShapeHolder", "_decoratingContent", "_packageContent" })
        {
            var child = new GameObject(part.TrimStart('_'));
            child.transform.SetParent(prefab.transform, false);
            Set(product, part, child.transform);
        }
        return product;
    }

    private void BuildPress(FinalProduct bar)
    {
        // A body 1.2 high centered at y 0.6 spans y 0 to 1.2, so the press stands on the floor.
        // Its work duration is 3.
        Press press = FormingMachine<Press>("Press", new Vector3(0f, 0.6f, 6.5f), new Vector3(1.6f, 1.2f, 1f), UnlockType.Press, 3);
        GameObject pressObject = press.gameObject;
        Set(press, "_animator", pressObject.AddComponent<Animator>());
        Set(press, "_hatchOpenAnimation", "Hatch Open");
        Set(press, "_audioSourceEngine", pressObject.AddComponent<AudioSource>());
        Set(press, "_audioSourceWorkingMachine", pressObject.AddComponent<AudioSource>());
        Set(press, "_audioStorageClosedCover", SceneItems.Sound(pressObject, "PressCoverClosed"));
        var maintenance = pressObject.AddComponent<MaintenanceController>();
        // The maintenance controller lists a modifier only for the Optimal status.
        Set(maintenance, "_powerLevelModifiers", new EnumValueList<PowerLevelStatus, float>(0f) { { PowerLevelStatus.Optimal, 1f } });
        Set(press, "_maintenanceController", maintenance);

        // Lever and hatch are hand controls on either side of the press, at x 1 and x -1.
        LeverController lever = FormingHandControl<LeverController>("PressLever", new Vector3(1f, 1f, 6f), press);
        ValveController hatch = FormingHandControl<ValveController>("PressHatch", new Vector3(-1f, 1f, 6f), press);
        // Lever changes call OnTurningMachine and hatch changes call OpenCloseMachine, both by
        // name. The lever is also the press's MainController.
        lever.OnChangeValue.AddPersistentListener(press, nameof(Press.OnTurningMachine));
        hatch.OnChangeValue.AddPersistentListener(press, nameof(Press.OpenCloseMachine));
        Set(press, "_turnMachineLeverController", lever);
        Set(press, "_hatchController", hatch);
        press.MainController = lever;

        // The selector button calls OnShapeSelectorUse on the press. The window built next is
        // given to the press as _pressSelectShapeUI.
        FormingButton("PressShapeSelector", new Vector3(0f, 0.9f, 5.9f), pressObject, press, nameof(Press.OnShapeSelectorUse));
        Set(press, "_pressSelectShapeUI", FormingWindow<PressSelectShapeUI, PressSelectShapeItem>("Press Select Shape", "_pressSelectShapeItemPrefab", nameof(PressSelectShapeItem.OnLoad), "_shapeName", "_shapeType"));

        // The spot is built before the forms because each form links to it through
        // _myFormingPressFillingSpot.
        FormingPressFillingSpot spot = BuildFillingSpot(press);
        Set(press, "_formingPressFillingSpots", new List<FormingPressFillingSpot> { spot });

        GameObject formsObject = Add("PressFormShapeRectangle", pressObject);
        var shape = formsObject.AddComponent<UnlockableFormShape>();
        Set(shape, "_baseShape", BaseShape.Rectangle);
        Set(shape, "_unlockType", UnlockType.PressFormShapeRectangle);
        Set(shape, "_pressFormsParent", formsObject.transform);
        ItemData jugData = SceneItems.Data("Chocolate Jug");
        // Two forms, with x = -0.35 + 0.7 * i, giving -0.35 and 0.35. Each is 0.5 wide, so they
        // are centered on the press with a 0.2 gap between them, at y 1.3, just above the press
        // top at 1.2.
        for (int i = 0; i < 2; i++)
        {
            // The jug held over a form pours into it, as over a pouring bowl.
            GameObject formObject = Add($"PressForm{i + 1}", formsObject);
            formObject.transform.position = new Vector3(-0.35f + 0.7f * i, 1.3f, 6.3f);
            var pour = formObject.AddComponent<UsePouringControllerAction>();
            // Only the jug data has an interaction here, so pouring into a form needs the jug in
            // hand.
            SceneItems.Item(formObject, SceneItems.Data($"PressForm{i + 1}"), SceneItems.Info((jugData, SceneItems.Interaction(pour, InteractionType.PrimaryInteraction))), new Vector3(0.5f, 0.1f, 0.4f));
            formObject.AddComponent<FinalProductDropItemTarget>();
            formObject.AddComponent<ShowObjectInfo>();
            var form = formObject.AddComponent<PressForm>();
            // Each form holds up to 100 and may hold several ingredients. Its save guid includes
            // the form's number, keeping the two forms' saves apart.
            FormingContainer(form, 100);
            Set(formObject.AddComponent<IngredientContainerSaveService>(), "_guid", $"PressForm{i + 1} Container");
            form.CanStoreMultipleIngredients = true;
            Set(form, "_finalProductPrefab", bar);
            GameObject barSpot = Add($"PressForm{i + 1} Bar Spot", formObject);
            // The bar spawns at a child placed 0.1 above the form's origin.
            barSpot.transform.localPosition = new Vector3(0f, 0.1f, 0f);
            Set(form, "_spawnPoint", barSpot.transform);
            Set(form, "_myFormingPressFillingSpot", spot);
        }
        Set(press, "_unlockableShapes", new List<UnlockableFormShape> { shape });

        // A jug of melted chocolate to fill the forms from.
        // Tipped over a form while Interaction is held, it pours through its lever, which springs back when let go.
        ServiceLocator jug = FormingPickable("Chocolate Jug", new Vector3(-0.8f, 0.95f, 5.4f), jugData);
        // The jug's container can hold 500 and starts with 300 of chocolate. The ingredient's
        // amount and the container's total are both set to 300 so that they agree.
        var jugContainer = jug.gameObject.AddComponent<IngredientContainer>();
        FormingContainer(jugContainer, 500);
        IngredientParameters chocolate = FormingIngredient(IngredientType.Chocolate, IngredientUseType.BasicIngredient, 300);
        Set(chocolate, "Parameters", new IParameter[] { new Parameter<ChocolateType>(ParameterType.ChocolateType, ChocolateType.Milk) });
        jugContainer.IngredientsParameters.Add(chocolate);
        jugContainer.Amount.Value = 300;
        jugContainer.Rigidbody = jug.gameObject.AddComponent<Rigidbody>();
        Set(jug.gameObject.AddComponent<IngredientContainerSaveService>(), "_guid", "Chocolate Jug Container");
        jug.gameObject.AddComponent<ShowObjectInfo>();
        PouringController pouring = jug.gameObject.AddComponent<PouringController>();
        PouringLever(jug.gameObject, pouring);
        // The pouring controller returns to its position when let go, has a working range of 1,
        // and does not depend on the fill percentage. The container reaches it through
        // PouringController.
        Set(pouring, "_backToPosition", true);
        Set(pouring, "_workingRangeAngle", 1);
        Set(pouring, "_dependsOnFillPercentage", false);
        Set(jugContainer, "PouringController", pouring);
        // A stand beside the press where the jug and the syringe are set down.
        ItemData syringeData = EngineLoop.AllGameObjects().FirstOrDefault(item => item.name == "Syringe")?.GetComponent<ItemDataContainer>()?.ItemData ?? _formingAnyItem;
        // The stand accepts only the jug and the syringe data. If no Syringe object existed when
        // this ran, the any-item data stands in for the syringe, and any item is then allowed. It
        // can hold several items at once.
        Set(FormingDropTarget<DropItemTarget>("Tool Stand", new Vector3(-1.4f, 0.85f, 5.4f), new Vector3(0.3f, 0.1f, 0.3f), pressObject, jugData, syringeData), "_canAttachMultipleItems", true);
    }

    /// <summary>A selection window prefab with its item prefab, whose button loads the entry.</summary>
    private static TWindow FormingWindow<TWindow, TItem>(string name, string itemField, string loadMethod, string nameLabel, string typeLabel)
        where TWindow : BaseSelectUI where TItem : MonoBehaviour
    {
        // The window prefab gets Back and Content children: the back button lives on the first,
        // and entries are parented under the second.
        GameObject prefab = Prefab(name);
        var window = prefab.AddComponent<TWindow>();
        GameObject back = new GameObject("Back");
        back.transform.SetParent(prefab.transform, false);
        GameObject content = new GameObject("Content");
        content.transform.SetParent(prefab.transform, false);
        Set(window, "_backButton", back.AddComponent<Button>());
        Set(window, "_contentParent", content.transform);

        // The item prefab's button calls loadMethod on the item by name when clicked. Each label
        // field gets a child text, for example "_shapeName" gives a child named "shapeName".
        GameObject itemPrefab = Prefab($"{name} Item");
        var item = itemPrefab.AddComponent<TItem>();
        Button button = itemPrefab.AddComponent<Button>();
        button.onClick.AddPersistentListener(item, loadMethod);
        Set(item, "_button", button);
        Set(item, "_tooltipTrigger", itemPrefab.AddComponent<UITooltipTrigger>());
        foreach (string label in new[] { nameLabel, typeLabel })
        {
            var child = new GameObject(label.TrimStart('_'));
            child.transform.SetParent(itemPrefab.transform, false);
            Set(item, label, child.AddComponent<TextMeshProUGUI>());
        }
        // The window keeps the item prefab in the field named by itemField, such as
        // _pressSelectShapeItemPrefab.
        Set(window, itemField, item);
        return window;
    }

    private FormingPressFillingSpot BuildFillingSpot(Press press)
    {
        // The syringe (from the pouring area) dispenses its filling into the spot.
        GameObject spotObject = Add("FormingPressFillingSpot");
        // The spot sits at x 0.9, beside the forms and at the press's back edge (z 6.8 against the
        // press's 6.5 center and depth 1).
        spotObject.transform.position = new Vector3(0.9f, 1.4f, 6.8f);
        var useSyringe = spotObject.AddComponent<UsePouringControllerAction>();
        // The syringe can be used on the spot even when the spot is full.
        Set(useSyringe, "_canUseWhenFull", true);
        // Takes the first object named "Syringe" that has an ItemDataContainer. If the pouring
        // area has not built it yet, this falls back to the any-item data.
        ItemData syringeData = EngineLoop.AllGameObjects().FirstOrDefault(item => item.name == "Syringe")?.GetComponent<ItemDataContainer>()?.ItemData ?? _formingAnyItem;
        // With an empty hand the spot is cleaned, as a dirty form is.
        var clean = spotObject.AddComponent<CleanAction>();
        clean.OnCleaned = new UnityEngine.Events.UnityEvent();
        // The interaction depends on what the player holds: the syringe data pours, an empty hand
        // cleans. With the fallback, any held item would pour.
        SceneItems.Item(spotObject, SceneItems.Data("Forming Press Filling Spot"), SceneItems.Info((syringeData, SceneItems.Interaction(useSyringe, InteractionType.PrimaryInteraction)),
            (_formingEmptyHand, SceneItems.Interaction(clean, InteractionType.PrimaryInteraction))), new Vector3(0.3f, 0.3f, 0.3f));
        spotObject.AddComponent<ShowObjectInfo>();
        var spot = spotObject.AddComponent<FormingPressFillingSpot>();
        // The spot holds at most 20, against 100 for each form.
        FormingContainer(spot, 20);
        Set(spotObject.AddComponent<IngredientContainerSaveService>(), "_guid", "FormingPressFillingSpot Container");
        spot.IsPourableBySyringe = true;
        Set(spot, "_press", press);
        // Each fill step raises progress by 0.5.
        Set(spot, "_progressIncreaseAmount", 0.5f);
        GameObject piston = Add("FillingSpotPiston", spotObject);
        // The piston is a slider owned by the press. It moves from the spot's own transform to an
        // end child, and it is not a hand control, so the player cannot grab it.
        var pistonController = FormingControl<SliderController>(piston, press);
        Set(pistonController, "_startTransform", spotObject.transform);
        Set(pistonController, "_endTransform", Add("FillingSpotPistonEnd", spotObject).transform);
        Set(spot, "_pistonController", pistonController);
        Set(spot, "_levar", Add("FillingSpotLever", spotObject).transform);
        return spot;
    }

    private void BuildIcingMachine()
    {
        // The icing machine is unlocked by ToppingMachine, which BuildForming adds to the
        // progression's set, and its work duration is 2.
        IcingMachine icing = FormingMachine<IcingMachine>("IcingMachine", new Vector3(3f, 0.5f, 7.3f), new Vector3(1.2f, 1f, 0.6f), UnlockType.ToppingMachine, 2);
        GameObject icingObject = icing.gameObject;
        Set(icing, "_animatorActiveWork", icingObject.AddComponent<Animator>());
        // Portion size 10 and interval 0.5 are the icing machine's own settings; the icing
        // container below starts with 50.
        Set(icing, "_icingPortionSize", 10);
        Set(icing, "_icingInterval", 0.5f);
        LeverController lever = FormingHandControl<LeverController>("IcingLever", new Vector3(3.8f, 1f, 7f), icing);
        Set(icing, "_leverController", lever);
        icing.MainController = lever;
        // The same data is the only allowed item of the container slot and the data of the
        // pickable container below, so that container fits the slot.
        ItemData containerData = SceneItems.Data("Icing Container");
        Set(icing, "_icingContainerDropTarget", FormingDropTarget<IcingContainerDropTarget>("IcingContainerSlot", new Vector3(2.6f, 1.1f, 7.1f), new Vector3(0.3f, 0.1f, 0.3f), icingObject, containerData));
        // The icing area accepts only the unpacked bar, and its _dropTarget is its own transform.
        var area = FormingDropTarget<FinalProductDropItemTarget>("IcingArea", new Vector3(3.2f, 1.05f, 6.8f), new Vector3(0.4f, 0.1f, 0.3f), icingObject, _barData);
        Set(area, "_dropTarget", area.transform);
        Set(icing, "_icingAreas", new List<FinalProductDropItemTarget> { area });
        // The gear and arm lists are set empty rather than left unset.
        Set(icing, "_additionalGears", new List<Transform>());
        Set(icing, "_metalArmsList", new List<IEquatableObjectPair<Vector3, Transform>>());
        GameObject nozzleObject = Add("IcingNozzleCircle", icingObject);
        Set(nozzleObject.AddComponent<UnlockableIcingNozzle>(), "_unlockType", UnlockType.IcingNozzleCircle);
        // The nozzle is found again with GetComponent on the nozzle object, which holds the only
        // UnlockableIcingNozzle added above.
        Set(icing, "_unlockableNozzles", new List<UnlockableIcingNozzle> { nozzleObject.GetComponent<UnlockableIcingNozzle>() });

        // A container of white icing stands beside the machine.
        ServiceLocator container = FormingPickable("Icing Container", new Vector3(2.4f, 0.95f, 6.4f), containerData);
        // The container can hold 100 and starts with 50 of chocolate icing, with the ingredient's
        // amount matching the total. WithIcing can later change both.
        var icingContainer = container.gameObject.AddComponent<IcingContainer>();
        FormingContainer(icingContainer, 100);
        icingContainer.IngredientsParameters.Add(FormingIngredient(IngredientType.ChocolateIcing, IngredientUseType.Icing, 50));
        icingContainer.Amount.Value = 50;
        icingContainer.Rigidbody = container.gameObject.AddComponent<Rigidbody>();
        Set(container.gameObject.AddComponent<IngredientContainerSaveService>(), "_guid", "Icing Container Container");
        container.gameObject.AddComponent<ShowObjectInfo>();
    }

    private void BuildPackagingMachine()
    {
        // The packaging machine is unlocked by PackagingMachine and has a work duration of 2.
        // _duration is set to 2 as well.
        PackagingMachine packaging = FormingMachine<PackagingMachine>("PackagingMachine", new Vector3(-3f, 0.5f, 7.3f), new Vector3(1.2f, 1f, 0.6f), UnlockType.PackagingMachine, 2);
        GameObject packagingObject = packaging.gameObject;
        Set(packaging, "_animatorActiveWork", packagingObject.AddComponent<Animator>());
        Set(packaging, "_duration", 2f);
        // The product rides into the machine, waits there while it is packed, and comes back out; then the machine stops.
        var ride = packagingObject.AddComponent<MoveToPointAnimation>();
        GameObject inside = Add("PackagingInside", packagingObject);
        inside.transform.position = new Vector3(-3f, 1.1f, 7.3f);
        GameObject outside = Add("PackagingOutside", packagingObject);
        outside.transform.position = new Vector3(-3f, 1.15f, 6.8f);
        // The ride takes 0.5 s into the machine, waits 2 s there, and takes 0.5 s back out to the
        // front at z 6.8, which is 3 s in all.
        Set(ride, "_pointsToMove", new List<PointToMove>
        {
            new PointToMove { TargetPoint = inside.transform, DurationOfArrivalAtThisPoint = 0.5f, WaitTimeAtThisPoint = 2f },
            new PointToMove { TargetPoint = outside.transform, DurationOfArrivalAtThisPoint = 0.5f }
        });
        // A fresh event is stored first and then read back, so the StopPacking listener is added
        // to the same event the ride raises at the end.
        Set(ride, "OnEndMoving", new UnityEngine.Events.UnityEvent());
        ((UnityEngine.Events.UnityEvent)EngineLoop.GetField(ride, "OnEndMoving")).AddPersistentListener(packaging, nameof(PackagingMachine.StopPacking));
        Set(packaging, "_moveToPointAnimation", ride);
        LeverController lever = FormingHandControl<LeverController>("PackagingLever", new Vector3(-2.2f, 1f, 7f), packaging);
        // Lever changes call TurnMachine by name.
        lever.OnChangeValue.AddPersistentListener(packaging, nameof(PackagingMachine.TurnMachine));
        Set(packaging, "_leverController", lever);
        packaging.MainController = lever;
        // The packing area accepts only the unpacked bar data, so an already packed bar cannot be
        // dropped there.
        Set(packaging, "_packingArea", FormingDropTarget<PackingArea>("PackingArea", new Vector3(-3f, 1.05f, 6.8f), new Vector3(0.4f, 0.1f, 0.3f), packagingObject, _barData));
        // The design selector calls OnLayoutSelectorUse. The window built next becomes the
        // machine's _selectUI.
        FormingButton("PackagingDesignSelector", new Vector3(-3.6f, 0.9f, 6.9f), packagingObject, packaging, nameof(PackagingMachine.OnLayoutSelectorUse));
        Set(packaging, "_selectUI", FormingWindow<PackingMachineSelectUI, PackingElementUI>("Packing Select Design", "_packingElementUIPrefab", nameof(PackingElementUI.OnLoad), "_packageName", "_packageType"));
    }

    private void BuildTestingMachine()
    {
        // Both datas serve as keys and are also stored on the machine as _tankItemData and
        // _valveItemData.
        ItemData tankData = SceneItems.Data("Testing Machine Tank");
        ItemData valveData = SceneItems.Data("Testing Machine Valve");

        // The tank takes the chocolate from the hand; the machine sits inside it.
        GameObject tank = Add("TestingMachineTank");
        tank.transform.position = new Vector3(6f, 1.4f, 6f);
        // Any held item triggers the tank's use action, whether the item is chocolate or not.
        var use = tank.AddComponent<UseIngredientOnMachineAction>();
        SceneItems.Item(tank, tankData, SceneItems.Info((_formingAnyItem, SceneItems.Interaction(use, InteractionType.PrimaryInteraction))), new Vector3(0.6f, 0.4f, 0.6f));

        // The machine is parented to the tank. Its body spans y 0 to 1.2, and the tank's 0.4-high
        // box centered at 1.4 spans 1.2 to 1.6, so the tank sits right on top.
        GameObject machineObject = FormingPart("TestingMachine", new Vector3(6f, 0.6f, 6.2f), new Vector3(1f, 1.2f, 1f), tank);
        machineObject.AddComponent<ServiceLocator>();
        var machine = machineObject.AddComponent<TestingMachine>();
        // Process time is set between 2 and 8 and bad points to at most 3. _maxPressure is 5, and
        // _butonnPressureValue is 2.
        Set(machine, "_minPowerConsumption", 0f);
        Set(machine, "_minProcessTime", 2);
        Set(machine, "_maxProcessTime", 8);
        Set(machine, "_maxBadPoints", 3);
        Set(machine, "_pressureNoneChocolateDropMultiplier", 2f);
        Set(machine, "_pressureDropValue", 0.1f);
        Set(machine, "_pressureDropDelay", 1f);
        Set(machine, "_maxPressure", 5f);
        Set(machine, "_butonnPressureValue", 2f);
        Set(machine, "_tankItemData", tankData);
        Set(machine, "_valveItemData", valveData);
        // The ranges run in the listed order Normal, Delicate, Crunchy, not sorted. Together they
        // cover 0.5 to 4.5 with touching bounds at 1.5 and 3, and _maxPressure 5 lies above the
        // top.
        Set(machine, "_valueRanges", new[]
        {
            new ValueRange { Min = 1.5f, Max = 3f, Hardness = Hardness.Normal },
            new ValueRange { Min = 0.5f, Max = 1.5f, Hardness = Hardness.Delicate },
            new ValueRange { Min = 3f, Max = 4.5f, Hardness = Hardness.Crunchy }
        });
        // There is one point entry per hardness, Bad included, even though no range maps to Bad.
        Set(machine, "_hardnessPoints", new HardnessPointsHandler
        {
            Points = new[] { Hardness.Normal, Hardness.Delicate, Hardness.Crunchy, Hardness.Bad }.Select(hardness => new HardnessPoint { Hardness = hardness }).ToArray()
        });
        // The pressure lever is a collider part under the machine. It gets a control and its
        // machine link, but no interaction.
        var pressure = FormingControl<LeverController>(FormingPart("TestingPressureLever", new Vector3(6.7f, 1f, 5.8f), new Vector3(0.2f, 0.4f, 0.2f), machineObject), machine);
        // Lever changes call SetPressure, and the button calls SetPressureButton, both by name.
        pressure.OnChangeValue.AddPersistentListener(machine, nameof(TestingMachine.SetPressure));
        Set(machine, "_pressureController", pressure);
        FormingButton("TestingPressureButton", new Vector3(5.4f, 1f, 5.6f), machineObject, machine, nameof(TestingMachine.SetPressureButton));
        // The gauge's own transform is its indicator, and the emergency visuals sit on the gauge
        // object, apart from the machine's main visuals.
        GameObject gauge = Add("TestingPressureGauge", machineObject);
        var barometer = gauge.AddComponent<BarometerController>();
        Set(barometer, "_valueText", gauge.AddComponent<TextMeshPro>());
        Set(barometer, "_indicator", gauge.transform);
        Set(machine, "_pressureBarometer", barometer);
        Set(machine, "_visualsController", machineObject.AddComponent<VisualsController>());
        Set(machine, "_emergencyVisualsController", gauge.AddComponent<VisualsController>());

        // A sample of tempered milk chocolate to test.
        ServiceLocator sample = FormingPickable("Chocolate Sample", new Vector3(4.8f, 0.95f, 5.2f), SceneItems.Data("Chocolate Sample"));
        // The sample's chocolate has an amount of 100 and keeps the empty parameter array that
        // FormingIngredient gives it.
        Set(sample.gameObject.AddComponent<IngredientChocolate>(), "IngredientParameters", FormingIngredient(IngredientType.Chocolate, IngredientUseType.BasicIngredient, 100));
    }
}
