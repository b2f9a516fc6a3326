// The engine's part: the furnace with its ash pit and the power manager (around (-6, 0, 4)), and the
// pouring containers, syringe and dispenser (around (-4, 0, -3)), as the scene and prefabs would set them.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using NobleConnection.ClampedValues;
using TMPro;
using UnityEngine;

public partial class FactoryScene
{
    /// <summary>
    /// Finds a "Managers" child directly under Root and reuses it, or adds one if it is missing.
    /// This lets the power manager sit with any managers another area has already made. The three
    /// area builders then run one after another. Each builder creates its own objects and shares
    /// only item assets looked up by id.
    /// </summary>
    partial void BuildFuelAndPouring()
    {
        // Transform.Find with a plain name checks only Root's direct children, so a "Managers"
        // object nested deeper is not reused and a second one is added.
        GameObject managers = Root.transform.Find("Managers")?.gameObject ?? Add("Managers");
        Set(Add("PowerManager", managers).AddComponent<PowerManager>(), "_consumptionRate", 1);

        BuildFurnaceArea();
        BuildPouringArea();
        BuildDispenserArea();
    }

    private void BuildFurnaceArea()
    {
        // Coal is both the item the furnace accepts and the data of the three pickable pieces
        // below. Ash is handed to the pit so that the pit's visuals and the ash it hands out use
        // the same asset.
        ItemData coalData = FuelAndPouringItem("Coal");
        ItemData ashData = FuelAndPouringItem("Ash");

        GameObject furnaceObject = Add("Furnace");
        // The furnace sits at (-6, 0.75, 4); the ash pit is placed 1.2 units further along x, at
        // (-4.8, 0.3, 4).
        furnaceObject.transform.position = new Vector3(-6f, 0.75f, 4f);
        furnaceObject.AddComponent<ShowObjectInfo>();
        // The machine comes before its door on the prefab, so its Unlockable unlocks the machine.
        Furnace furnace = furnaceObject.AddComponent<Furnace>();

        // The door is a child offset 0.6 along the furnace's local x and turned 90° about y. The
        // DoorInfo lives on the furnace object itself and only points at this child as the part
        // that moves.
        GameObject door = Add("FurnaceDoor", furnaceObject);
        door.transform.localPosition = new Vector3(0.6f, 0f, 0f);
        door.transform.localRotation = Quaternion.AngleAxis(90f, Vector3.up);
        DoorInfo doorInfo = furnaceObject.AddComponent<DoorInfo>();
        // The door starts with Opened true. So fuel can go in from the start, and the first
        // tooltip the open/close action needs is "Close the door".
        Set(doorInfo, "_doorsSettings", new List<DoorSettings> { new DoorSettings { Opened = new ReferenceValue<bool>(true), Root = door.transform } });

        // Until this upgrade is installed the furnace burns without filling its ash pit.
        Unlockable ashPitUpgrade = Add("AirFlowAndAshPitUpgrade", furnaceObject).AddComponent<Unlockable>();
        Set(ashPitUpgrade, "_unlockType", UnlockType.FurnaceAirVentAndAshPit);

        // The barometer's text, its controller and the needle's parent are all the same label
        // object. The needle is a child of it, and readings show one decimal place.
        var barometerLabel = Add("FurnaceBarometer", furnaceObject).AddComponent<TextMeshPro>();
        BarometerController barometer = barometerLabel.gameObject.AddComponent<BarometerController>();
        Set(barometer, "_valueText", barometerLabel);
        Set(barometer, "_indicator", Add("FurnaceBarometerNeedle", barometerLabel.gameObject).transform);
        Set(barometer, "_decimalPlaces", DecimalPlaces.One);

        // The fuel amount starts at 0 in a 0–30 range, the same (value, true, min, max) form
        // PouringContainer uses for a container's capacity.
        Set(furnace, "Amount", new ReferenceValue<int>(0, true, 0, 30));
        Set(furnace, "_minPowerConsumption", 0f);
        Set(furnace, "_furnaceDoor", doorInfo);
        Set(furnace, "_airFlowAndAshPitUpgrade", ashPitUpgrade);
        // The air vent is a lever whose value lies between 0 and 1 and starts at 0. The furnace
        // reads its air flow through this controller.
        LeverController airVent = Add("FurnaceAirVent", furnaceObject).AddComponent<LeverController>();
        Set(airVent, "Value", new ClampedValue(0f, 1f, 0f));
        Set(furnace, "_airFlowController", airVent);
        // BuildFurnaceAshPit builds the pit as a separate top-level object and returns its
        // FurnaceAshPit, which is stored here on the furnace.
        Set(furnace, "_ashPit", BuildFurnaceAshPit(ashData));
        Set(furnace, "_barometerController", barometer);
        // This fixed guid is the key the furnace's fuel is saved under.
        Set(furnaceObject.AddComponent<FurnaceSaveService>(), "_guid", "Furnace Fuel");
        // One AudioPlayer and one AudioSource serve both adding-fuel cues; the two differ only in
        // the storage that holds the sound.
        AudioPlayer furnaceAudioPlayer = furnaceObject.AddComponent<AudioPlayer>();
        AudioSource furnaceAudioSource = furnaceObject.AddComponent<AudioSource>();
        Set(furnace, "_audioPlayerAddingFuel", furnaceAudioPlayer);
        Set(furnace, "_audioSourceAddingFuel", furnaceAudioSource);
        Set(furnace, "_audioStorageAddingFuel", SceneItems.Sound(furnaceObject, "FurnaceAddingFuel"));
        Set(furnace, "_audioPlayerAddingFuelNoFire", furnaceAudioPlayer);
        Set(furnace, "_audioSourceAddingFuelNoFire", furnaceAudioSource);
        Set(furnace, "_audioStorageAddingFuelNoFire", SceneItems.Sound(furnaceObject, "FurnaceAddingFuelNoFire"));
        // The fire's loop plays on a source of its own, its volume following the fuel inside.
        GameObject fire = Add("FurnaceFire", furnaceObject);
        Set(furnace, "_audioPlayerWorkingMachine", fire.AddComponent<AudioPlayer>());
        Set(furnace, "_audioSourceWorkingMachine", fire.AddComponent<AudioSource>());
        Set(furnace, "_audioStorageWorkingMachine", SceneItems.Sound(fire, "FurnaceWorking", true));

        // Adding fuel lights the furnace; with the door closed the fuel refuses to go in.
        var useFuel = furnaceObject.AddComponent<UseIngredientOnMachineAction>();
        // Priority 1 here against the refusal's 10 means the "Door is closed" tooltip outranks
        // "Add fuel" when both apply.
        Set(useFuel, "_tooltip", FuelAndPouringTooltip("Add fuel", 1));
        // The event is created in code and TryToTurnOn is attached as a runtime listener. Adding
        // fuel therefore also asks the furnace to light.
        useFuel.OnUseActions = new UnityEngine.Events.UnityEvent();
        useFuel.OnUseActions.AddListener(furnace.TryToTurnOn);
        // This refusal does not check the held item, unlike the pit's refusal, which switches off
        // _checkItemInHand instead. Its only mapped reason is DoorIsClosed.
        var doorClosed = RefusalAction(furnaceObject);
        Set(doorClosed, "_checkInteractionItem", false);
        Set(doorClosed, "_tooltips", new EnumObjectList<FailureReason, ActionTooltip> { { FailureReason.DoorIsClosed, FuelAndPouringTooltip("Door is closed", 10) } });
        // With an empty hand the player opens or closes the furnace door.
        furnaceObject.AddComponent<AudioSpaceVent>();
        var openClose = furnaceObject.AddComponent<OpenCloseDoorAction>();
        Set(openClose, "_doorInfo", doorInfo);
        // An empty collider array gives the door action no colliders of its own.
        Set(openClose, "_colliders", new Collider[0]);
        Set(openClose, "_tooltip", FuelAndPouringTooltip("Close the door", 1));
        Set(openClose, "_closeTooltip", FuelAndPouringTooltip("Close the door", 1));
        Set(openClose, "_openTooltip", FuelAndPouringTooltip("Open the door", 1));
        // Coal appears twice: once for using it as fuel and once for the refusal, each with its
        // own primary Interaction. An empty hand gets the door action.
        SceneItems.Item(furnaceObject, FuelAndPouringItem("Furnace"),
            FuelOffers((coalData, useFuel), (coalData, doorClosed), (SceneItems.Data<EmptyHand>("EmptyHand"), openClose)), new Vector3(1.2f, 1.5f, 1.2f));

        // Three coal pieces are named "Coal", "Coal 2" and "Coal 3". For i = 0, 1, 2 they sit at x
        // = -4.2, -3.9 and -3.6, all at (y 0.9, z 2.6).
        for (int i = 0; i < 3; i++)
        {
            ServiceLocator coal = FuelAndPouringPickable(i == 0 ? "Coal" : $"Coal {i + 1}", new Vector3(-4.2f + 0.3f * i, 0.9f, 2.6f), coalData);
            IngredientCoal fuel = coal.gameObject.AddComponent<IngredientCoal>();
            Set(fuel, "_type", FuelType.Coal);
            // Each piece burns for one minute, gives an energy output of 2 and leaves 2 units of
            // waste. It is consumed after one use.
            Set(fuel, "_burningTimeInMinutes", 1);
            Set(fuel, "_energyOutput", 2f);
            Set(fuel, "_combustionWaste", 2);
            Set(fuel, "_isOneTimeUse", true);
            // The coal's ingredient data has no type or use type: an amount of 12 in solid form.
            Set(fuel, "IngredientParameters", PouringIngredient(IngredientType.None, IngredientUseType.None, 12, PhysicalForm.Solid));
        }
    }

    /// <summary>
    /// Builds the pit as its own top-level object and returns the pit component to the furnace. It
    /// also turns the "Ash" prefab into the pickable that ashData points to.
    /// </summary>
    private FurnaceAshPit BuildFurnaceAshPit(ItemData ashData)
    {
        GameObject pitObject = Add("AshPit");
        pitObject.transform.position = new Vector3(-4.8f, 0.3f, 4f);
        pitObject.AddComponent<ShowObjectInfo>();
        FurnaceAshPit ashPit = pitObject.AddComponent<FurnaceAshPit>();
        // The pit holds 0–20 ash and starts empty.
        Set(ashPit, "Amount", new ReferenceValue<int>(0, true, 0, 20));
        Set(ashPit, "_ashVisualsItemData", ashData);
        Set(pitObject.AddComponent<AshPitSaveService>(), "_guid", "AshPit Ash");
        // Both the clean action and its refusal are offered to an empty hand. The refusal's
        // IncorrectAmount reason shows "Too little ash".
        var clean = pitObject.AddComponent<CleanAction>();
        Set(clean, "_tooltip", FuelAndPouringTooltip("Empty the ash pit", 1));
        var tooLittle = RefusalAction(pitObject);
        Set(tooLittle, "_checkItemInHand", false);
        Set(tooLittle, "_tooltips", new EnumObjectList<FailureReason, ActionTooltip> { { FailureReason.IncorrectAmount, FuelAndPouringTooltip("Too little ash", 10) } });
        EmptyHand emptyHand = SceneItems.Data<EmptyHand>("EmptyHand");
        SceneItems.Item(pitObject, FuelAndPouringItem("AshPit"), FuelOffers((emptyHand, clean), (emptyHand, tooLittle)), new Vector3(0.6f, 0.6f, 0.6f));

        // The ash the pit hands out when emptied.
        GameObject ash = Prefab("Ash");
        // Setting ashData.Prefab to the pickable's locator makes this prefab the object that
        // stands for ash.
        ashData.Prefab = FuelAndPouringPickable(ash, ashData);
        // The ash prefab's save service is left without the fixed guid that every placed item in
        // this file gets.
        Set(ash.GetComponent<ItemSaveService>(), "_guid", null);
        return ashPit;
    }

    private void BuildPouringArea()
    {
        // The jug's data comes from the cached JugData, so the jug and every bowl's pour offer
        // refer to the same asset instance.
        ItemData jugData = JugData;
        ItemData syringeData = FuelAndPouringItem("Syringe");

        // The jug pours its cocoa through its own pouring lever while the player holds Interaction.
        GameObject jug = FuelAndPouringPickable("Jug", new Vector3(-3.5f, 0.9f, -2.2f), jugData).gameObject;
        jug.AddComponent<ShowObjectInfo>();
        // The jug's capacity is 500 and it starts with 200 cocoa. PouringContainer sums the given
        // amounts, so the jug's Amount starts at 200 of 500.
        IngredientContainer jugContainer = PouringContainer(jug, 500, PouringIngredient(IngredientType.Cocoa, IngredientUseType.BasicIngredient, 200, PhysicalForm.Solid));
        Set(jug.AddComponent<IngredientContainerSaveService>(), "_guid", "Jug Container");
        PouringController pouring = jug.AddComponent<PouringController>();
        PouringLever(jug, pouring);
        // Working range 1 and a 0.2 interval, with pouring not tied to how full the jug is. The
        // dispenser's tap below uses the same three values.
        Set(pouring, "_workingRangeAngle", 1);
        Set(pouring, "_defaultInterval", 0.2f);
        Set(pouring, "_dependsOnFillPercentage", false);
        // The container and its controller point at each other. The controller is also wired to
        // its sounds and particles by PouringLever above.
        Set(jugContainer, "PouringController", pouring);

        // The syringe draws one filling in and dispenses it in whole steps.
        GameObject syringe = FuelAndPouringPickable("Syringe", new Vector3(-4.5f, 0.9f, -2.2f), syringeData).gameObject;
        syringe.AddComponent<ShowObjectInfo>();
        // The syringe holds up to 10 and starts empty, since no ingredients are passed. It takes
        // only Filling-type ingredients.
        SyringeContainer syringeContainer = PouringContainer<SyringeContainer>(syringe, 10);
        Set(syringe.AddComponent<IngredientContainerSaveService>(), "_guid", "Syringe Container");
        Set(syringeContainer, "_availableIngredientUseType", IngredientUseType.Filling);
        // Looked at by itself, an empty or full syringe still lets the player take it.
        syringeContainer.IgnoreReasons = new List<FailureReason> { FailureReason.IsEmpty, FailureReason.IsFull };
        SyringePouringController syringeController = syringe.AddComponent<SyringePouringController>();
        // SyringePouringController goes through the same lever setup as the jug, since
        // PouringLever accepts any PouringController. Its own _syringeContainer link is then set
        // apart from that.
        PouringLever(syringe, syringeController);
        Set(syringeController, "_syringeContainer", syringeContainer);

        // Single-ingredient bowls take one ingredient; the syringe draws from the filling bowls.
        PouringBowl("PouringBowl", new Vector3(-4f, 0.8f, -3f), jugData, syringeData);
        PouringBowl("SugarBowl", new Vector3(-3.3f, 0.8f, -3f), jugData, syringeData, PouringIngredient(IngredientType.Sugar, IngredientUseType.BasicIngredient, 50, PhysicalForm.Solid));
        PouringBowl("CaramelBowl", new Vector3(-4.7f, 0.8f, -3f), jugData, syringeData, PouringIngredient(IngredientType.Caramel, IngredientUseType.Filling, 50, PhysicalForm.Liquid));
        PouringBowl("MixedBowl", new Vector3(-5.4f, 0.8f, -3f), jugData, syringeData,
            PouringIngredient(IngredientType.Caramel, IngredientUseType.Filling, 30, PhysicalForm.Liquid), PouringIngredient(IngredientType.Hazelnut, IngredientUseType.Filling, 20, PhysicalForm.Liquid));
    }

    /// <summary>
    /// Builds one 300-capacity bowl that the jug pours into and the syringe works with. The refusal
    /// on the bowl carries tooltips for the reasons the syringe may be turned down. The bowl's save
    /// guid is its name plus " Container".
    /// </summary>
    private void PouringBowl(string name, Vector3 position, ItemData jugData, ItemData syringeData, params IngredientParameters[] ingredients)
    {
        GameObject bowl = Add(name);
        bowl.transform.position = position;
        bowl.AddComponent<ShowObjectInfo>();
        IngredientContainer container = PouringContainer(bowl, 300, ingredients);
        Set(bowl.AddComponent<IngredientContainerSaveService>(), "_guid", name + " Container");
        // This is true only when several ingredients are given. For example, the mixed bowl gets 2
        // and true, while the plain bowl gets 0 and false.
        container.CanStoreMultipleIngredients = ingredients.Length > 1;
        container.IsPourableBySyringe = true;
        var pour = bowl.AddComponent<UsePouringControllerAction>();
        Set(pour, "_tooltip", FuelAndPouringTooltip("Pour", 1));
        // The syringe both draws and dispenses, so an empty or full syringe may use the bowl.
        var useSyringe = bowl.AddComponent<UsePouringControllerAction>();
        Set(useSyringe, "_tooltip", FuelAndPouringTooltip("Use the syringe", 1));
        // Letting the syringe's action work when full is what allows a full syringe to dispense
        // into the bowl rather than being turned away.
        Set(useSyringe, "_canUseWhenFull", true);
        // The syringe refuses a source it cannot draw from (several ingredients, another use type).
        var refused = RefusalAction(bowl);
        Set(refused, "_checkInteractionItem", false);
        Set(refused, "_tooltips", new EnumObjectList<FailureReason, ActionTooltip>
        {
            { FailureReason.IncorrectAmount, FuelAndPouringTooltip("Too many ingredients", 10) },
            { FailureReason.IncorrectIngredients, FuelAndPouringTooltip("Incorrect ingredient", 10) },
        });
        // The syringe has two offers, its use action and the refusal. The jug gets only the pour.
        SceneItems.Item(bowl, FuelAndPouringItem(name), FuelOffers((jugData, pour), (syringeData, useSyringe), (syringeData, refused)), new Vector3(0.5f, 0.3f, 0.5f));
    }

    private void BuildDispenserArea()
    {
        GameObject dispenserObject = Add("Dispenser");
        dispenserObject.transform.position = new Vector3(-2.6f, 1f, -2.6f);
        dispenserObject.AddComponent<ShowObjectInfo>();
        // The dispenser's capacity is 100 and it starts with 40 sugar as a basic ingredient.
        Dispenser dispenser = PouringContainer<Dispenser>(dispenserObject, 100, PouringIngredient(IngredientType.Sugar, IngredientUseType.BasicIngredient, 40, PhysicalForm.Solid));
        Set(dispenserObject.AddComponent<IngredientContainerSaveService>(), "_guid", "Dispenser Container");
        var refill = dispenserObject.AddComponent<RefillDispenserAction>();
        Set(refill, "_tooltip", FuelAndPouringTooltip("Refill", 1));
        // The refill action asks for confirmation with this title before refilling.
        Set(refill, "_title", (I2.Loc.LocalizedString)"Refill the dispenser?");
        SceneItems.Item(dispenserObject, FuelAndPouringItem("Dispenser"), FuelOffers((SceneItems.Data<EmptyHand>("EmptyHand"), refill)), new Vector3(0.4f, 0.6f, 0.4f));

        // The nameplate on its front shows the ingredient inside, or "Empty".
        DispenserNamePlate namePlate = Add("DispenserNamePlate", dispenserObject).AddComponent<DispenserNamePlate>();
        GameObject namePlateText = Add("DispenserNamePlateText", namePlate.gameObject);
        namePlateText.AddComponent<I2.Loc.Localize>();
        Set(namePlate, "_namePlateText", namePlateText.AddComponent<TextMeshProUGUI>());
        GameObject namePlateIcon = Add("DispenserNamePlateIcon", namePlate.gameObject);
        namePlateIcon.AddComponent<UnityEngine.UI.Image>();
        Set(namePlate, "_icon", namePlateIcon.AddComponent<UIImageMipmap>());
        Set(namePlate, "_database", _ingredientsDatabase);
        Set(dispenser, "_dispenserNamePlate", namePlate);

        // The dispenser's tap pours into a mug set on the spot under it while the player holds it open.
        GameObject tap = Add("DispenserTap", dispenserObject);
        tap.transform.localPosition = new Vector3(0f, -0.35f, 0.2f);
        PouringController tapController = tap.AddComponent<PouringController>();
        PouringLever(tap, tapController);
        // The tap object has no ingredient container of its own. Its controller is pointed at the
        // dispenser object as the thing that actually pours.
        Set(tapController, "_objectWithPouringCapabilities", dispenserObject);
        Set(tapController, "_workingRangeAngle", 1);
        Set(tapController, "_defaultInterval", 0.2f);
        Set(tapController, "_dependsOnFillPercentage", false);
        var openTap = tap.AddComponent<UseMachineElementAction>();
        Set(openTap, "_tooltip", FuelAndPouringTooltip("Open the tap", 1));
        SceneItems.Item(tap, FuelAndPouringItem("DispenserTap"), FuelOffers((SceneItems.Data<EmptyHand>("EmptyHand"), openTap)), new Vector3(0.1f, 0.1f, 0.1f));

        ItemData mugData = FuelAndPouringItem("Mug");
        GameObject spot = Add("DispenserSpot");
        // The spot at (-2.6, 0.45, -2.15) lies just below the tap and slightly in front of it.
        spot.transform.position = new Vector3(-2.6f, 0.45f, -2.15f);
        var dropOnSpot = spot.AddComponent<DropItemOnTargetAction>();
        SceneItems.Item(spot, FuelAndPouringItem("DispenserSpot"), FuelOffers((mugData, dropOnSpot)), new Vector3(0.3f, 0.1f, 0.3f));
        AnimationsContainer spotPoint = spot.AddComponent<AnimationsContainer>();
        // The only animation target is the spot's own transform, for the mug. The drop target
        // accepts nothing but mugData.
        Set(spotPoint, "_targetsForAnimation", new List<TargetsForAnimation> { new TargetsForAnimation { target = spot.transform, item = mugData } });
        PourableDropItemTarget spotTarget = spot.AddComponent<PourableDropItemTarget>();
        Set(spotTarget, "_itemsAllowed", new List<ItemData> { mugData });
        Set(spotTarget, "_animationsContainer", spotPoint);
        // Linking the spot to the tap's controller ties what the tap pours to the mug standing on
        // the spot.
        Set(spotTarget, "_pouringController", tapController);
        // The spot's own save service keeps the mug on it.
        Set(spot.AddComponent<DropItemTargetSaveService>(), "_guid", "DispenserSpot Target");

        GameObject mug = FuelAndPouringPickable("Mug", new Vector3(-3.2f, 0.9f, -2.2f), mugData).gameObject;
        mug.AddComponent<ShowObjectInfo>();
        // The mug starts empty with a capacity of 200. It is the only item in this file given a
        // Rigidbody, which is also stored on its container.
        PouringContainer(mug, 200).Rigidbody = mug.AddComponent<Rigidbody>();
        Set(mug.AddComponent<IngredientContainerSaveService>(), "_guid", "Mug Container");
    }

    /// <summary>An item the player picks up with an empty hand and puts down again, as base's table items.</summary>
    private ServiceLocator FuelAndPouringPickable(string name, Vector3 position, ItemData data)
    {
        GameObject item = Add(name);
        item.transform.position = position;
        return FuelAndPouringPickable(item, data);
    }

    /// <summary>
    /// Makes an object pickable. It adds a pickup (as the primary interaction) and a drop action,
    /// and registers the item data by guid. It offers the same pickup Interaction both to an empty
    /// hand and to the "All" item. It returns the locator that SceneItems.Item hands back.
    /// </summary>
    private ServiceLocator FuelAndPouringPickable(GameObject item, ItemData data)
    {
        Interaction pickup = SceneItems.Interaction(item.AddComponent<PickupAction>(), InteractionType.PrimaryInteraction);
        item.AddComponent<DropAction>();
        // Indexer assignment replaces an entry with the same guid rather than adding a second one.
        ItemDatabase.Entries[data.Guid] = data;
        return SceneItems.Item(item, data, SceneItems.Info((SceneItems.Data<EmptyHand>("EmptyHand"), pickup), (SceneItems.Data("All"), pickup)), Vector3.one * 0.25f);
    }

    /// <summary>Explains why the other actions are refused; it ranks above them, so it is checked first.</summary>
    private static CanInteractAction RefusalAction(GameObject owner)
    {
        // Every refusal starts with a generic "Unavailable" tooltip at priority 10. Callers then
        // add their per-reason tooltips in _tooltips.
        var action = owner.AddComponent<CanInteractAction>();
        Set(action, "_tooltip", FuelAndPouringTooltip("Unavailable", 10));
        return action;
    }

    /// <summary>
    /// Turns (held item, action) pairs into one InteractionInfo, each action wrapped as a primary
    /// Interaction. Entries keep the callers' order, and the same held item may appear more than
    /// once, as coal does for fuel and refusal.
    /// </summary>
    private static InteractionInfo FuelOffers(params (ItemData held, IAction action)[] offers)
    {
        var entries = new (ItemData, Interaction)[offers.Length];
        for (int i = 0; i < offers.Length; i++)
            entries[i] = (offers[i].held, SceneItems.Interaction(offers[i].action, InteractionType.PrimaryInteraction));
        return SceneItems.Info(entries);
    }

    private static ItemData FuelAndPouringItem(string id) => SceneItems.Data(id);

    private ItemData _jugData;
    /// <summary>The jug's item asset, which the pouring targets of every area offer their pour for.</summary>
    private ItemData JugData => _jugData ??= FuelAndPouringItem("Jug");

    private static ActionTooltip FuelAndPouringTooltip(string name, int priority)
    {
        // Each tooltip is a fresh ScriptableObject built at runtime. Its name is converted to a
        // LocalizedString and its priority ranks it against the object's other tooltips.
        var tooltip = ScriptableObject.CreateInstance<ActionTooltip>();
        Set(tooltip, "_actionName", (I2.Loc.LocalizedString)name);
        Set(tooltip, "_priority", priority);
        return tooltip;
    }

    /// <summary>
    /// The pouring lever of a held container: vertical look input tips it while Interaction is
    /// held; its pouring sound plays on its own source while it pours.
    /// </summary>
    private static void PouringLever(GameObject owner, PouringController controller)
    {
        // Each call adds a new AudioSource and ParticleController to the owner, so the jug, the
        // syringe and the tap each pour with their own.
        Set(controller, "_audioPouringController", owner.AddComponent<AudioPouringController>());
        Set(controller, "_audioSourcePouringController", owner.AddComponent<AudioSource>());
        Set(controller, "_particleController", owner.AddComponent<ParticleController>());
        ShowPouringInfo info = owner.AddComponent<ShowPouringInfo>();
        // ShowPouringInfo and the controller are linked in both directions.
        Set(info, "_pouringController", controller);
        Set(controller, "_showPouringInfo", info);
        // The lever value spans 0 to 1 and starts at 0. It reads only vertical input, ignores the
        // invert setting and returns to its start when released.
        Set(controller, "Value", new ClampedValue(0f, 1f, 0f));
        Set(controller, "_horizontal", false);
        Set(controller, "_vertical", true);
        Set(controller, "_canBeInvertFromSettings", false);
        Set(controller, "_controllerSensitivity", 1f);
        Set(controller, "_backToPosition", true);
    }

    private static IngredientContainer PouringContainer(GameObject owner, int capacity, params IngredientParameters[] ingredients) =>
        PouringContainer<IngredientContainer>(owner, capacity, ingredients);

    /// <summary>
    /// Adds a container of type T, starting full with the sum of the given ingredient amounts and
    /// capped at capacity. For example, 30 + 20 gives 50 of 300, and no ingredients gives 0. The
    /// ingredient objects themselves become the container's list, and each call site builds fresh
    /// ones with PouringIngredient, so no two containers share one. The default temperature of 20
    /// matches the 20 each ingredient starts at.
    /// </summary>
    private static T PouringContainer<T>(GameObject owner, int capacity, params IngredientParameters[] ingredients) where T : IngredientContainer
    {
        T container = owner.AddComponent<T>();
        int amount = 0;
        foreach (IngredientParameters ingredient in ingredients)
            amount += ingredient.Amount.Value;
        container.Amount = new ReferenceValue<int>(amount, true, 0, capacity);
        container.IngredientsParameters = new ObservableList<IngredientParameters>();
        container.IngredientsParameters.AddRange(ingredients);
        container.CanBeFilledByOtherContainer = true;
        container.CanPourIntoAnotherContainer = true;
        container.NormalizingInterval = 1f;
        container.DefaultTemperature = 20f;
        // An empty list means nothing is added on start beyond the ingredients already placed in
        // the container.
        Set(container, "IngredientsToAddOnStart", new List<Ingredient>());
        return container;
    }

    /// <summary>An ingredient as the prefab's serialized data holds it (no constructor runs on loading).</summary>
    private static IngredientParameters PouringIngredient(IngredientType type, IngredientUseType useType, int amount, PhysicalForm form)
    {
        // GetUninitializedObject runs no constructor and no field initializers. Every field the
        // container code reads has to be assigned below, or it stays at its default.
        var ingredient = (IngredientParameters)RuntimeHelpers.GetUninitializedObject(typeof(IngredientParameters));
        ingredient.Type = type;
        ingredient.UseType = useType;
        ingredient.Quality = IngredientQuality.Basic;
        ingredient.PhysicalForm = form;
        ingredient.Consistency = Consistency.Whole;
        ingredient.Amount = new ReferenceValue<int>(amount);
        // The temperature starts at 20 within a 20–200 range.
        ingredient.Temperature = new ReferenceValue<float>(20f, min: 20f, max: 200f);
        ingredient.IngredientsInside = new ObservableList<IngredientParameters>();
        // An empty parameter array, so nothing that reads Parameters meets a null.
        Set(ingredient, "Parameters", new IParameter[0]);
        return ingredient;
    }
}
