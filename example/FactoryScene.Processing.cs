// The engine's part: the processing area (mortar, bowl, pot on the heater with its thermostat, melanger, tempering machine) and the ingredient model every area finds by name.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Manufacture;
using TMPro;
using UnityEngine;

public partial class FactoryScene
{
    /// <summary>
    /// The ingredient item prefabs by name: "Cocoa Beans", "Cocoa Mass", "Sugar", "Milk", "Caramel",
    /// "Chocolate" (bitter), "Milk Chocolate", "Unusable Mass", "Burnt Ingredient". The scene
    /// manager "Recipes" (RecipeManager) holds the recipes and the ingredients database.
    /// </summary>
    public static readonly Dictionary<string, Ingredient> Ingredients = new Dictionary<string, Ingredient>();

    /// <summary>
    /// These three fields are set at the start of BuildProcessing. The container and element
    /// builders read them, so they must not be called before that.
    /// </summary>
    private EmptyHand _processingEmptyHand;
    private ItemData _processingAnyItem;
    private IngredientsDatabase _ingredientsDatabase;

    /// <summary>
    /// The ingredients must be built first, because every later builder looks up Ingredients by
    /// name; an unknown name throws KeyNotFoundException.
    /// </summary>
    partial void BuildProcessing()
    {
        _processingEmptyHand = SceneItems.Data<EmptyHand>("EmptyHand");
        _processingAnyItem = SceneItems.Data("All");
        BuildIngredientsAndRecipes();
        BuildMortar("Mortar", "Pestle", new Vector3(4f, 0.9f, 2.5f), Ingredients["Cocoa Beans"]);
        BuildBowl("Bowl", "Spatula", new Vector3(5f, 0.9f, 3f), Ingredients["Cocoa Mass"], Ingredients["Sugar"]);
        // Spare vessels on the shelf in front, empty.
        BuildMortar("Spare Mortar", "Spare Pestle", new Vector3(4f, 0.9f, 0.8f));
        BuildBowl("Spare Bowl", "Spare Spatula", new Vector3(5f, 0.9f, 0.8f));
        BuildHeater();
        BuildMelanger();
        BuildTemperingMachine();
    }

    private void BuildIngredientsAndRecipes()
    {
        // Ingredients is static and outlives a single scene build. Clearing it first drops prefabs
        // from any earlier build.
        Ingredients.Clear();
        // Each call registers its prefab in Ingredients under the given name. The amounts passed
        // are 300 for beans, mass and caramel, 100 for sugar, and 200 for milk.
        Ingredient cocoaBeans = IngredientPrefab<IngredientCocoa>("Cocoa Beans", IngredientType.Cocoa, Consistency.Whole, PhysicalForm.Solid, 300);
        Set(cocoaBeans, "_cocoaType", CocoaType.Forastero);
        Ingredient cocoaMass = IngredientPrefab<Ingredient>("Cocoa Mass", IngredientType.CocoaMass, Consistency.Fine, PhysicalForm.Liquid, 300);
        Ingredient sugar = IngredientPrefab<Ingredient>("Sugar", IngredientType.Sugar, Consistency.Fine, PhysicalForm.Solid, 100);
        Ingredient milk = IngredientPrefab<Ingredient>("Milk", IngredientType.Milk, Consistency.Fine, PhysicalForm.Liquid, 200);
        Ingredient caramel = IngredientPrefab<Ingredient>("Caramel", IngredientType.Caramel, Consistency.Fine, PhysicalForm.Liquid, 300);
        Ingredient chocolate = IngredientPrefab<IngredientChocolate>("Chocolate", IngredientType.Chocolate, Consistency.Fine, PhysicalForm.Liquid, 400);
        Set(chocolate, "_chocolateType", ChocolateType.Bitter);
        Ingredient milkChocolate = IngredientPrefab<IngredientChocolate>("Milk Chocolate", IngredientType.Chocolate, Consistency.VeryFine, PhysicalForm.Liquid, 400);
        Set(milkChocolate, "_chocolateType", ChocolateType.Milk);
        // The initializer runs once per chocolate, so each gets its own list with the same three
        // rows.
        foreach (Ingredient item in new[] { chocolate, milkChocolate })
            Set(item, "_temperatures", new EnumValueList<TemperatureType, float>(0f)
            {
                { TemperatureType.Working, 45f, 40f, 50f, true },
                { TemperatureType.Tempering, 30f, 27f, 32f, true },
                { TemperatureType.Crystallization, 24f, 20f, 26f, true },
            });
        Ingredient unusable = IngredientPrefab<Ingredient>("Unusable Mass", IngredientType.UnusableMass, Consistency.Fine, PhysicalForm.Liquid, 0, IngredientUseType.Waste);
        Ingredient burnt = IngredientPrefab<Ingredient>("Burnt Ingredient", IngredientType.BurntIngredient, Consistency.Fine, PhysicalForm.Solid, 0, IngredientUseType.Waste);
        // Burnt ingredient is the only prefab whose quality is set to Defective; Parameters starts
        // every other one at Basic.
        burnt.IngredientParameters.Quality = IngredientQuality.Defective;

        // The recipe book's temperature row: a constant range in degrees.
        var temperature = Prefab("Temperature").AddComponent<Ingredient>();
        Set(temperature, "IngredientParameters", Parameters(IngredientType.Temperature, IngredientUseType.BasicIngredient, Consistency.Whole, PhysicalForm.Liquid, 0, 0, 0));
        var temperatureInfo = temperature.gameObject.AddComponent<IngredientRecipeAdditionalInfo>();
        Set(temperatureInfo, "_isConstant", true);
        Set(temperatureInfo, "_unitType", UnitType.Temperature);

        var database = ScriptableObject.CreateInstance<IngredientsDatabase>();
        database.name = "Ingredients Database";
        // Ten entries: the nine named prefabs plus the temperature row.
        Set(database, "_ingredients", new List<Ingredient> { cocoaBeans, cocoaMass, sugar, milk, caramel, chocolate, milkChocolate, unusable, burnt, temperature });

        // The recipes; hierarchy order is their match priority.
        GameObject recipes = Add("Recipes");
        RecipeManager recipeManager = recipes.AddComponent<RecipeManager>();
        GameObject containers = Add("Recipe Containers", recipes);
        // The fallback needs no ingredients and no temperature. It is also the manager's default
        // recipe below.
        RecipeContainer fallback = Recipe(containers, "Unusable Mass Recipe", unusable, false);
        Set(fallback, "_isVisibleInBook", false);
        Recipe(containers, "Cocoa Mass Recipe", cocoaMass, false, (cocoaBeans, Consistency.Fine, 0, 100));
        // A mass of 50% cocoa mass, 25% sugar and 25% milk fits all three ranges here: 30 to 70,
        // 10 to 40 and 10 to 40.
        Recipe(containers, "Milk Chocolate Recipe", milkChocolate, false, (cocoaMass, Consistency.VeryFine, 30, 70), (sugar, Consistency.VeryFine, 10, 40), (milk, Consistency.VeryFine, 10, 40));
        Recipe(containers, "Bitter Chocolate Recipe", chocolate, false, (cocoaMass, Consistency.Fine, 50, 90), (sugar, Consistency.Fine, 10, 50));
        // Caramel is the only recipe marked as needing temperature. A mix of 60% milk and 40%
        // sugar fits its 40–80 and 20–60 ranges.
        Recipe(containers, "Caramel Recipe", caramel, true, (milk, Consistency.Fine, 40, 80), (sugar, Consistency.Fine, 20, 60));
        // Caramel forms between 35 and 90 °C.
        caramel.IngredientParameters.Temperature = new ReferenceValue<float>(20f, false, 35f, 90f);
        Set(recipeManager, "_ingredientsDatabase", database);
        _ingredientsDatabase = database;
        Set(recipeManager, "_defaultRecipe", fallback);
        Set(recipeManager, "_recipesParent", containers);
    }

    /// <summary>M1: a mortar (of cocoa beans, on the left of the area) with its pestle.</summary>
    private void BuildMortar(string name, string pestleName, Vector3 position, params Ingredient[] startWith)
    {
        // The mortar is empty at first, with room for up to 1000, and takes in the given
        // ingredients on start.
        Mortar mortar = ContainerItem<Mortar>(name, position, new Vector3(0.4f, 0.2f, 0.4f), 1000, startWith);
        mortar.RotationRange = new Vector2(30f, 30f);
        Set(mortar, "_particleController", mortar.gameObject.AddComponent<ParticleController>());

        // The pestle sits 0.35 above the mortar. Its tip, 0.2 lower, ends up 0.15 above the
        // mortar's origin and serves as the speed sensor.
        PestleController pestle = ElementItem<PestleController>(pestleName, mortar.gameObject, new Vector3(0f, 0.35f, 0f), 1f);
        GameObject tip = Add("Pestle Tip", pestle.gameObject);
        tip.transform.localPosition = new Vector3(0f, -0.2f, 0f);
        Set(pestle, "_mortar", mortar);
        Set(pestle, "_speedSensor", tip.transform);
        Set(pestle, "_transformableObject", mortar.gameObject);
        Set(pestle, "_tiltAngle", 45f);
        Set(pestle, "_progressControllerValue", 1f);
        mortar.ManualController = pestle;
        // The scene wires the pestle's moves to the mortar's progress.
        pestle.OnChangeValue.AddListener(mortar.UpdateProgress);
    }

    /// <summary>M2: a bowl (of cocoa mass and sugar) with its spatula.</summary>
    private void BuildBowl(string name, string spatulaName, Vector3 position, params Ingredient[] startWith)
    {
        // Like the mortar, but the bowl checks for an available transformation. No listener is
        // wired between the spatula and the bowl here.
        Bowl bowl = ContainerItem<Bowl>(name, position, new Vector3(0.4f, 0.2f, 0.4f), 1000, startWith);
        bowl.RotationRange = new Vector2(30f, 30f);
        Set(bowl, "_checkForAvailableTransformation", true);

        SpatulaController spatula = ElementItem<SpatulaController>(spatulaName, bowl.gameObject, new Vector3(0f, 0.3f, 0f), 1f);
        Set(spatula, "_transformableObject", bowl.gameObject);
        Set(spatula, "_tiltAngle", 45f);
        Set(spatula, "_progressControllerValue", 1f);
        bowl.ManualController = spatula;
    }

    /// <summary>
    /// M3, M4: the heater with its steam valve, its plate for a pot, the digital thermometer and
    /// the thermostat (both upgrades, locked at start), and a pot of milk and sugar beside it.
    /// </summary>
    private void BuildHeater()
    {
        GameObject root = Add("Heater");
        root.transform.position = new Vector3(7f, 0f, 3f);
        // The heater item carries no interactions of its own; its 0.8 m box is raised 0.4 so it
        // stands on the floor.
        ServiceLocator locator = SceneItems.Item(root, SceneItems.Data("Heater"), SceneItems.Info(), new Vector3(0.8f, 0.8f, 0.8f));
        root.GetComponent<BoxCollider>().center = new Vector3(0f, 0.4f, 0f);
        Heater heater = root.AddComponent<Heater>();
        // The heater runs on steam; it draws no power from the grid.
        Set(heater, "_minPowerConsumption", 0f);

        ValveController valve = ElementItem<ValveController>("Heater Valve", root, new Vector3(0.25f, 0.5f, -0.5f), 1f);
        // The valve turns through 36, can be held, and is the heater's main controller.
        Set(valve, "_workingRangeAngle", 36);
        Set(valve, "_canBeHeld", true);
        Set(valve, "_machine", heater);
        heater.MainController = valve;

        // The same ItemData object serves as the plate's only allowed item and as the pot's data
        // below, so the pot matches the plate.
        ItemData potData = SceneItems.Data("Pot");
        GameObject plate = Add("Heater Plate", root);
        plate.transform.localPosition = new Vector3(0f, 0.85f, 0f);
        DropItemOnTargetAction dropOnPlate = plate.AddComponent<DropItemOnTargetAction>();
        SceneItems.Item(plate, SceneItems.Data("Heater Plate"),
            SceneItems.Info((_processingAnyItem, SceneItems.Interaction(dropOnPlate, InteractionType.PrimaryInteraction))), new Vector3(0.5f, 0.1f, 0.5f));
        GameObject spot = Add("Heater Plate Spot", plate);
        // The plate at 0.85 plus the spot's 0.15 puts the spot at y = 1.0 on the heater.
        spot.transform.localPosition = new Vector3(0f, 0.15f, 0f);
        AnimationsContainer spots = plate.AddComponent<AnimationsContainer>();
        Set(spots, "_targetsForAnimation", new List<TargetsForAnimation> { new TargetsForAnimation { target = spot.transform, item = _processingAnyItem } });
        HeatableDropItemTarget target = plate.AddComponent<HeatableDropItemTarget>();
        Set(target, "_heater", heater);
        Set(target, "_itemsAllowed", new List<ItemData> { potData });
        Set(target, "_animationsContainer", spots);

        Thermometer thermometer = Add("Heater Thermometer", root).AddComponent<Thermometer>();
        Set(thermometer, "_thermometerType", UnlockType.HeaterAnalogThermometer);
        Set(thermometer, "_temperatureText", Add("Heater Thermometer Text", thermometer.gameObject).AddComponent<TextMeshPro>());
        // The analog thermometer has its own Unlockable, locked until HeaterAnalogThermometer is
        // unlocked.
        Set(thermometer.gameObject.AddComponent<Unlockable>(), "_unlockType", UnlockType.HeaterAnalogThermometer);
        Set(heater, "_analogThermometer", thermometer);

        GameObject thermostatObject = Add("Thermostat", root);
        Thermostat thermostat = thermostatObject.AddComponent<Thermostat>();
        Set(thermostatObject.AddComponent<Unlockable>(), "_unlockType", UnlockType.HeaterThermostat);
        SliderController selector = ElementItem<SliderController>("Thermostat Selector", thermostatObject, new Vector3(-0.25f, 0.5f, -0.5f), 1f);
        Set(selector, "_machine", heater);
        // The enum value is parsed against the runtime type of the field's current value, so its
        // type need not be named here. If that type has no member "Positive", Enum.Parse throws.
        Set(selector, "_direction", System.Enum.Parse(EngineLoop.GetField(selector, "_direction").GetType(), "Positive"));
        Set(selector, "_workingRangeAngle", 90);
        GameObject selectorEnd = Add("Thermostat Selector End", thermostatObject);
        // The start point equals the selector's own local position, so the slider begins at its
        // start. From there it travels 0.2 up to the end point.
        selectorEnd.transform.localPosition = new Vector3(-0.25f, 0.7f, -0.5f);
        GameObject selectorStart = Add("Thermostat Selector Start", thermostatObject);
        selectorStart.transform.localPosition = new Vector3(-0.25f, 0.5f, -0.5f);
        Set(selector, "_startTransform", selectorStart.transform);
        Set(selector, "_endTransform", selectorEnd.transform);
        BarometerController barometer = Add("Thermostat Barometer", thermostatObject).AddComponent<BarometerController>();
        Set(barometer, "_valueText", Add("Thermostat Barometer Text", barometer.gameObject).AddComponent<TextMeshPro>());
        Set(barometer, "_indicator", Add("Thermostat Barometer Needle", barometer.gameObject).transform);
        // The thermostat's gauge reads up to 100, the same as the tempering machine's.
        Set(barometer, "_maxValue", 100f);
        Set(thermostat, "_targetTemperatureSelector", selector);
        Set(thermostat, "_temperatureBarometer", barometer);
        Set(heater, "_thermostat", thermostat);

        // Its screws, laid out as the heater prefab holds them: the maintenance controller and the
        // screws share one locator, so the robot's "Tighten the screws" finds the controller from
        // a screw; the wrench tightens them by hand. One starts half loose.
        GameObject screws = Add("Heater Screws", root);
        screws.AddComponent<ServiceLocator>();
        MaintenanceController maintenance = screws.AddComponent<MaintenanceController>();
        Set(maintenance, "_maintenanceElementsParent", screws);
        UseManualControllerAction tighten = screws.AddComponent<UseManualControllerAction>();
        tighten.AvailableAction = new UnityEngine.Events.UnityEvent<ReferenceValue<bool>>();
        tighten.OnUseActions = new UnityEngine.Events.UnityEvent();
        screws.AddComponent<ItemDataContainer>().ItemData = SceneItems.Data("Heater Screws");
        // The Wrench data is the only key, so only a held wrench tightens the screws. The
        // individual screws carry colliders and ItemDetectable but no item data of their own.
        Set(screws.GetComponent<ItemDataContainer>(), "_interactionInfo", SceneItems.Info((SceneItems.Data("Wrench"), SceneItems.Interaction(tighten, InteractionType.PrimaryInteraction))));
        foreach (var (name, x, value) in new[] { ("Heater Screw Left", -0.3f, 0.5f), ("Heater Screw Right", 0.3f, 0f) })
        {
            GameObject screw = Add(name, screws);
            screw.transform.localPosition = new Vector3(x, 0.6f, -0.45f);
            screw.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
            screw.AddComponent<ItemDetectable>();
            MaintenanceElement element = screw.AddComponent<MaintenanceElement>();
            // Range 0 to 1: the left screw starts at 0.5 and the right one at 0.
            element.Value = new NobleConnection.ClampedValues.ClampedValue(0f, 1f, value);
            element.IsUsableByAI = true;
            Set(element, "_pivot", Add("Pivot", screw).transform);
            Set(element, "_boxCollider", screw.GetComponent<BoxCollider>());
            element.AnimationTarget = screw.transform;
        }
        Set(heater, "_maintenanceController", maintenance);

        // The thermometer and the thermostat are upgrades: the progression manager unlocks them
        // and, through the machines manager, hands the thermostat its heater.
        if (Root.GetComponentsInChildren<ProgressionManager>(true).Length == 0)
            Add("ProgressionManager").AddComponent<ProgressionManager>();
        if (Root.GetComponentsInChildren<MachinesManager>(true).Length == 0)
            Add("MachinesManager").AddComponent<MachinesManager>();

        // This overload takes potData directly, so the pot does not look up its data by name. It
        // starts with copies of milk and sugar.
        Pot pot = ContainerItem<Pot>("Pot", new Vector3(6.2f, 0.9f, 2.6f), new Vector3(0.3f, 0.3f, 0.3f), 1000, potData, Ingredients["Milk"], Ingredients["Sugar"]);
        pot.ChangeInterval = 0.5f;
        pot.HeatAccumulationRate = 50f;
        pot.HeatTransferRate = 10f;
        pot.BurnProgressMultiplier = 1f;
        pot.DelayTemperatureMargin = 2f;
        pot.StirAndKeepTemperatureMechanic = true;
        // Each of the three bars gets its own prefab, built by ProgressBarPrefab.
        Set(pot, "_keepingTemperatureProgressBarPrefab", ProgressBarPrefab("Keeping Temperature Bar"));
        Set(pot, "_burningIngredientsProgressBarPrefab", ProgressBarPrefab("Burning Ingredients Bar"));
        Set(pot, "_debugProgressBarPrefab", ProgressBarPrefab("Delay Before Keeping Temperature Bar"));
    }

    /// <summary>
    /// M5: the melanger with its bowl of cocoa mass, sugar and milk, the lever that starts it and
    /// the lever that tilts the bowl, at the back left of the area.
    /// </summary>
    private void BuildMelanger()
    {
        GameObject root = Add("Melanger");
        root.transform.position = new Vector3(4.2f, 0f, 4.3f);
        SceneItems.Item(root, SceneItems.Data("Melanger"), SceneItems.Info(), new Vector3(0.8f, 0.8f, 0.8f));
        root.GetComponent<BoxCollider>().center = new Vector3(0f, 0.4f, 0f);
        Melanger melanger = root.AddComponent<Melanger>();
        // The save guid is a fixed name, "Melanger Machine".
        Set(root.AddComponent<MelangerSaveService>(), "_guid", "Melanger Machine");
        // Sets no grid power, a default work time of 5 s, and a modifier of 1 for Optimal only.
        MachineWorkSettings(melanger, 5);
        Set(melanger, "_steamController", root.AddComponent<VisualsController>());
        Set(melanger, "_animatorIdleWork", root.AddComponent<Animator>());
        Set(melanger, "_workAnimation", "Work");
        Set(melanger, "_idleAnimation", "Idle");

        // The bowl sits 0.95 above the melanger's base, at the same x and z. It holds up to 2000,
        // with copies of cocoa mass, sugar and milk.
        MelangerBowl bowl = ContainerItem<MelangerBowl>("Melanger Bowl", new Vector3(4.2f, 0.95f, 4.3f), new Vector3(0.4f, 0.2f, 0.4f), 2000,
            Ingredients["Cocoa Mass"], Ingredients["Sugar"], Ingredients["Milk"]);
        Set(melanger, "_melangerBowl", bowl);
        Set(melanger, "_bowlTransform", bowl.transform);
        Set(melanger, "_maxBowlAngle", 90);

        LeverController lever = ElementItem<LeverController>("Melanger Lever", root, new Vector3(0.25f, 0.6f, -0.5f), 1f);
        Set(lever, "_workingRangeAngle", 20);
        Set(lever, "_machine", melanger);
        melanger.MainController = lever;
        Set(melanger, "_turnMachineLeverController", lever);
        // Moving the main lever calls OnTurningMachine; the second lever calls RotateBowl.
        lever.OnChangeValue.AddListener(melanger.OnTurningMachine);

        LeverController tilt = ElementItem<LeverController>("Melanger Bowl Lever", root, new Vector3(-0.25f, 0.6f, -0.5f), 1f);
        Set(tilt, "_workingRangeAngle", 20);
        Set(tilt, "_machine", melanger);
        Set(melanger, "_bowlController", tilt);
        tilt.OnChangeValue.AddListener(melanger.RotateBowl);
    }

    /// <summary>
    /// M6: the tempering machine with its bowl of bitter chocolate, its lever, its temperature
    /// barometer, and its crystal funnel, power-level lever and temperature valve (locked
    /// upgrades), at the back right of the area.
    /// </summary>
    private void BuildTemperingMachine()
    {
        GameObject root = Add("Tempering Machine");
        root.transform.position = new Vector3(5.8f, 0f, 4.4f);
        SceneItems.Item(root, SceneItems.Data("Tempering Machine"), SceneItems.Info(), new Vector3(0.8f, 0.8f, 0.8f));
        root.GetComponent<BoxCollider>().center = new Vector3(0f, 0.4f, 0f);
        TemperingMachine machine = root.AddComponent<TemperingMachine>();
        // MachineWorkSettings must run before the power-level list below. That later Set replaces
        // the Optimal-only list it writes.
        MachineWorkSettings(machine, 5);
        Set(machine, "_defaultTemperature", 31f);
        Set(machine, "_steamController", root.AddComponent<VisualsController>());
        Set(machine, "_animator", root.AddComponent<Animator>());
        Set(machine, "_workAnimation", "Work");
        Set(machine, "_idleAnimation", "Idle");
        GameObject funnel = Add("Tempering Machine Funnel", root);
        // The funnel object starts inactive.
        funnel.SetActive(false);
        Set(machine, "_temperingMachineFunnel", funnel.AddComponent<TemperingMachineFunnel>());
        BarometerController barometer = Add("Tempering Machine Barometer", root).AddComponent<BarometerController>();
        Set(barometer, "_valueText", Add("Tempering Machine Barometer Text", barometer.gameObject).AddComponent<TextMeshPro>());
        Set(barometer, "_indicator", Add("Tempering Machine Barometer Needle", barometer.gameObject).transform);
        Set(barometer, "_maxValue", 100f);
        Set(machine, "_temperatureBarometer", barometer);

        // Each power level works the batch for its own time.
        Set(machine, "_powerLevelModifiers", new EnumValueList<PowerLevelStatus, float>(0f)
        {
            { PowerLevelStatus.Suboptimal, 1.5f }, { PowerLevelStatus.Optimal, 1f }, { PowerLevelStatus.Overload, 0.8f }, { PowerLevelStatus.Critical, 0.6f },
        });
        // The temperature range is 20 to 60, and the machine's default of 31 lies inside it.
        Set(machine, "_temperatureRange", new Vector2(20f, 60f));

        TemperingBowl bowl = ContainerItem<TemperingBowl>("Tempering Bowl", new Vector3(5.8f, 0.95f, 4.4f), new Vector3(0.4f, 0.2f, 0.4f), 2000, Ingredients["Chocolate"]);
        Set(machine, "_temperingMachineBowl", bowl);
        // A held jug pours into the bowl; the bowl takes chocolate only.
        UsePouringControllerAction pourIn = bowl.gameObject.AddComponent<UsePouringControllerAction>();
        // The bowl's interaction asset already holds the empty-hand pickup. This adds a second key
        // for JugData and replaces any list already stored under it.
        bowl.GetComponent<ItemDataContainer>().InteractionInfo.Interactions[JugData] =
            new List<Interaction> { SceneItems.Interaction(pourIn, InteractionType.PrimaryInteraction) };

        // The power-level lever (four steps) and the temperature valve are upgrades, locked at start;
        // once installed they start at zero (suboptimal power, 20 °C) until the player sets them.
        LeverController power = ElementItem<LeverController>("Tempering Machine Power Lever", root, new Vector3(-0.25f, 0.6f, -0.5f), 1f);
        Set(power, "_workingRangeAngle", 20);
        // The power lever turns through 20 in 4 steps. The machine holds its Unlockable, so it can
        // tell when the lever is unlocked.
        Set(power, "_hasSteps", true);
        Set(power, "_stepsCount", 4);
        Set(machine, "_powerController", power);
        Unlockable powerUpgrade = power.gameObject.AddComponent<Unlockable>();
        Set(powerUpgrade, "_unlockType", UnlockType.TemperingMachinePowerLevel);
        Set(machine, "_powerLevelUnlockable", powerUpgrade);
        ValveController temperature = ElementItem<ValveController>("Tempering Machine Temperature Valve", root, new Vector3(0f, 0.6f, -0.5f), 1f);
        Set(temperature, "_workingRangeAngle", 36);
        Set(machine, "_temperatureController", temperature);
        Unlockable temperatureUpgrade = temperature.gameObject.AddComponent<Unlockable>();
        Set(temperatureUpgrade, "_unlockType", UnlockType.TemperingMachineTemperature);
        Set(machine, "_temperatureUnlockable", temperatureUpgrade);

        LeverController lever = ElementItem<LeverController>("Tempering Machine Lever", root, new Vector3(0.25f, 0.6f, -0.5f), 1f);
        Set(lever, "_workingRangeAngle", 20);
        Set(lever, "_machine", machine);
        machine.MainController = lever;
        Set(machine, "_leverController", lever);
        // Moving the main lever calls StartUse on the machine.
        lever.OnChangeValue.AddListener(machine.StartUse);
    }

    /// <summary>A machine that needs no power from the grid and works its default time at the optimal level.</summary>
    private static void MachineWorkSettings(Machine machine, int workSeconds)
    {
        // A minimum consumption of 0 means no grid power is needed. The modifier list starts at 0
        // with Optimal set to 1, so every other level maps to 0 unless a caller replaces the list.
        Set(machine, "_minPowerConsumption", 0f);
        Set(machine, "_defaultWorkDuration", workSeconds);
        Set(machine, "_powerLevelModifiers", new EnumValueList<PowerLevelStatus, float>(0f) { { PowerLevelStatus.Optimal, 1f } });
    }

    /// <summary>
    /// An ingredient container the player can look at and pick up, with the ingredients its prefab
    /// holds (taken in on start) and its save service.
    /// </summary>
    private T ContainerItem<T>(string name, Vector3 position, Vector3 size, int capacity, params Ingredient[] startWith) where T : IngredientContainer
        => ContainerItem<T>(name, position, size, capacity, SceneItems.Data(name), startWith);

    /// <summary>
    /// Pickup here works only with the empty hand, not with the "All" data as in the player area's
    /// items.
    /// </summary>
    private T ContainerItem<T>(string name, Vector3 position, Vector3 size, int capacity, ItemData data, params Ingredient[] startWith) where T : IngredientContainer
    {
        GameObject root = Add(name);
        root.transform.position = position;
        PickupAction pickup = root.AddComponent<PickupAction>();
        root.AddComponent<PutDownAction>();
        root.AddComponent<DropAction>();
        Interaction pickupInteraction = SceneItems.Interaction(pickup, InteractionType.PrimaryInteraction);
        ItemDatabase.Entries[data.Guid] = data;
        SceneItems.Item(root, data, SceneItems.Info((_processingEmptyHand, pickupInteraction)), size);
        T container = root.AddComponent<T>();
        // The container starts empty, with the given capacity as the top of its range.
        container.Amount = new ReferenceValue<int>(0, true, 0, capacity);
        container.IngredientsParameters = new ObservableList<IngredientParameters>();
        var contents = new List<Ingredient>();
        foreach (Ingredient ingredient in startWith)
        {
            // Each starting ingredient becomes a child named after the container and the
            // ingredient, for example "Pot Milk". It carries a component of the ingredient's
            // runtime type. Its parameters are rebuilt by Parameters, so the copy never shares the
            // prefab's parameter object; the temperature is not copied and starts fresh at 20.
            Ingredient copy = (Ingredient)Add($"{name} {ingredient.name}", root).AddComponent(ingredient.GetType());
            Set(copy, "IngredientParameters", Parameters(ingredient.IngredientParameters));
            // The cocoa and chocolate subtypes carry one extra field each, which is copied across.
            if (ingredient is IngredientCocoa)
                Set(copy, "_cocoaType", EngineLoop.GetField(ingredient, "_cocoaType"));
            if (ingredient is IngredientChocolate)
                Set(copy, "_chocolateType", EngineLoop.GetField(ingredient, "_chocolateType"));
            contents.Add(copy);
        }
        // The copies are handed over as the ingredients to take in on start; the amount was set to
        // 0 above.
        Set(container, "IngredientsToAddOnStart", contents);
        container.CanStoreMultipleIngredients = true;
        container.CanBeFilledByOtherContainer = true;
        container.CanPourIntoAnotherContainer = true;
        container.DefaultTemperature = 20f;
        container.NormalizingInterval = 1f;
        container.ChangeAmount = 1f;
        container.Rigidbody = root.AddComponent<Rigidbody>();
        // The save guid is the container's name plus " Container", so two containers with the same
        // name get the same guid.
        Set(root.AddComponent<IngredientContainerSaveService>(), "_guid", name + " Container");
        root.AddComponent<ShowObjectInfo>();
        return container;
    }

    /// <summary>
    /// A machine element the player takes hold of (Interaction held, the look axes move it), with
    /// its own locator and save service, as its prefab has.
    /// </summary>
    private T ElementItem<T>(string name, GameObject parent, Vector3 localPosition, float sensitivity) where T : MachineElement
    {
        // The element's interaction uses the empty hand and the primary key. Its item data is
        // looked up by the element's name.
        GameObject go = Add(name, parent);
        go.transform.localPosition = localPosition;
        UseMachineElementAction use = go.AddComponent<UseMachineElementAction>();
        SceneItems.Item(go, SceneItems.Data(name), SceneItems.Info((_processingEmptyHand, SceneItems.Interaction(use, InteractionType.PrimaryInteraction))), new Vector3(0.15f, 0.15f, 0.15f));
        T element = go.AddComponent<T>();
        // The element moves its own object, not a "Handle" child as the power area's controls do.
        // The gamepad sensitivity is 1 whatever value is passed.
        Set(element, "_controllerTransform", go.transform);
        Set(element, "_controllerSensitivity", sensitivity);
        Set(element, "_controllerSensitivityForGamepad", 1f);
        // The save guid is the element's name plus " Controller".
        Set(go.AddComponent<MachineElementControllerSaveService>(), "_guid", name + " Controller");
        return element;
    }

    private static WorldProgressBar ProgressBarPrefab(string name)
    {
        GameObject prefab = Prefab(name);
        // The bar's content is a child of the prefab, and the Image used as its filling sits on
        // that content.
        GameObject content = new GameObject("Content");
        content.transform.SetParent(prefab.transform, false);
        WorldProgressBar bar = prefab.AddComponent<WorldProgressBar>();
        Set(bar, "_content", content);
        Set(bar, "_filling", content.AddComponent<UnityEngine.UI.Image>());
        return bar;
    }

    private static T IngredientPrefab<T>(string name, IngredientType type, Consistency consistency, PhysicalForm form, int amount,
        IngredientUseType useType = IngredientUseType.BasicIngredient) where T : Ingredient
    {
        // Each prefab gets an ItemServiceLocator.
        GameObject prefab = Prefab(name);
        prefab.AddComponent<ItemServiceLocator>();
        T ingredient = prefab.AddComponent<T>();
        Set(ingredient, "IngredientParameters", Parameters(type, useType, consistency, form, amount, 0, 100));
        // A repeated name overwrites the earlier prefab in Ingredients.
        Ingredients[name] = ingredient;
        return ingredient;
    }

    /// <summary>
    /// Ingredient parameters as an asset holds them: Unity fills the serialized fields of an object
    /// whose constructor does not run.
    /// </summary>
    private static IngredientParameters Parameters(IngredientType type, IngredientUseType useType, Consistency consistency,
        PhysicalForm form, int amount, int min, int max)
    {
        // Only the fields assigned below are set. Quality starts at Basic, and temperature at 20
        // in a 20 to 200 range. Any other field keeps its default of null or zero.
        var parameters = (IngredientParameters)RuntimeHelpers.GetUninitializedObject(typeof(IngredientParameters));
        parameters.Type = type;
        parameters.UseType = useType;
        parameters.Quality = IngredientQuality.Basic;
        parameters.Consistency = consistency;
        parameters.PhysicalForm = form;
        parameters.Amount = new ReferenceValue<int>(amount, false, min, max);
        parameters.Temperature = new ReferenceValue<float>(20f, false, 20f, 200f);
        return parameters;
    }

    private static IngredientParameters Parameters(IngredientParameters source)
    {
        // Copies the type, use, consistency, form, quality and the amount's value and range.
        // Temperature is not taken from the source; it comes from Parameters' fresh 20 to 200
        // default.
        IngredientParameters copy = Parameters(source.Type, source.UseType, source.Consistency, source.PhysicalForm,
            source.Amount.Value, source.Amount.Min, source.Amount.Max);
        copy.Quality = source.Quality;
        return copy;
    }

    /// <summary>
    /// A recipe: its result and, for each ingredient it asks for, the consistency and the share of
    /// the mass in percent.
    /// </summary>
    private RecipeContainer Recipe(GameObject parent, string name, Ingredient result, bool needsTemperature,
        params (Ingredient ingredient, Consistency consistency, int minPercent, int maxPercent)[] required)
    {
        // The recipe's Result refers to the same prefab that was passed in.
        RecipeContainer recipe = Add(name, parent).AddComponent<RecipeContainer>();
        recipe.Result = result;
        Set(recipe, "_needsTemperature", needsTemperature);
        foreach (var (ingredient, consistency, min, max) in required)
        {
            // Each requirement is a separate prefab, named for example "Caramel Recipe: Milk",
            // with a component of the ingredient's runtime type.
            Ingredient entry = (Ingredient)Prefab($"{name}: {ingredient.name}").AddComponent(ingredient.GetType());
            IngredientParameters parameters = Parameters(ingredient.IngredientParameters);
            parameters.Consistency = consistency;
            // The amount value is 0, and its min and max carry the allowed share in percent; for
            // example, 40 to 80 for milk in caramel.
            parameters.Amount = new ReferenceValue<int>(0, false, min, max);
            Set(entry, "IngredientParameters", parameters);
            recipe.RequiredIngredients.Add(entry);
        }
        return recipe;
    }
}
