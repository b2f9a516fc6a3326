/*
 * Holds the terms for the game's texts and builds the rest from prefixes. Constants hold
 * placeholder keys and term prefixes, and the static LocalizedString fields hold fixed terms.
 * GetTranslation joins a prefix and a key into a term, and GetMachine and GetLocation wrap it with
 * their own prefix. Translate turns a term into its text for the current language and only then
 * fills the placeholders. Because of that order, a placeholder has to be present in the translated
 * text, not just in the term, or its value never appears.
 */
using I2.Loc;

/// <summary>
/// Localization terms of the game's texts. A term reads as its translation in the current
/// language; parameters fill its {[KEY]} placeholders. Prefixes start the terms built from an
/// enum value or name, as GetTranslation joins them.
/// </summary>
public static class TranslationKeys
{
    #region Parameter keys

    /// <summary>
    /// Keys are given without braces: Translate wraps each key as "{[" + key + "]}", so ItemKey
    /// matches "{[ITEM]}" in terms such as MachineRequiresRepair. string.Replace compares
    /// ordinally, so the case has to match.
    /// </summary>
    public const string ItemKey = "ITEM";
    public const string ValueKey = "VALUE";
    /// <summary>
    /// Used where a text takes two values, as in NotEnoughPowerForPowerLevel or
    /// RobotEnergyCellConsumableUsed. Filling VALUE never touches "{[VALUE2]}", because "{[VALUE]}"
    /// needs "]" right after VALUE. So VALUE and VALUE2 can be passed in either order.
    /// </summary>
    public const string Value2Key = "VALUE2";
    public const string LocationKey = "LOCATION";

    #endregion

    #region Prefixes

    /// <summary>
    /// Every prefix ends in "/", so prefix plus key reads as a path-like term. For example,
    /// LocationsPrefix with a LocationType value gives "Locations/" followed by the value's text.
    /// </summary>
    public const string GeneralPrefix = "General/";
    public const string AIPrefix = "AI/";
    public const string AIFunctionTypePrefix = "AI/Functions/";
    public const string AutomationPrefix = "Automation/";
    public const string CategoryPrefix = "Shop/Categories/";
    public const string CustomizationPrefix = "Customization/";
    public const string DifficultyPrefix = "Orders/Difficulty/";
    public const string ItemsPrefix = "Items/";
    public const string LocationsPrefix = "Locations/";
    /// <summary>
    /// Private, so machine terms are built only through GetMachine.
    /// </summary>
    private const string MachinesPrefix = "Machines/";
    public const string IngredientsTypePrefix = "Ingredients/Type/";
    public const string IngredientsUseTypePrefix = "Ingredients/Use Type/";
    public const string IngredientsConsistencyPrefix = "Ingredients/Consistency/";
    public const string IngredientsPhysicalFormPrefix = "Ingredients/Physical Form/";
    public const string IngredientsQualityPrefix = "Ingredients/Quality/";
    public const string IngredientsProductTypePrefix = "Ingredients/Product Type/";
    public const string ParametersPrefix = "Parameters/";
    public const string ParametersChocolateTypePrefix = "Parameters/Chocolate Type/";
    public const string PowerLevelPrefix = "Power Level/";
    public const string UnlocksPrefix = "Unlocks/";
    /// <summary>
    /// These three hold term prefixes as well, ending in "/" like the others, though their names
    /// lack the Prefix ending.
    /// </summary>
    public const string BaseShapeType = "Design/Base Shape/";
    public const string ShapeTypeCategory = "Design/Shape Type/";
    public const string RecipesCategory = "Recipes/Categories/";

    #endregion

    #region General

    /// <summary>
    /// The string given to each field is its term, the key looked up in the localization source,
    /// not the text the player sees. Editing a string here changes which entry is read, and the new
    /// term needs its own translations.
    /// </summary>
    public static readonly LocalizedString Yes = "Yes";
    public static readonly LocalizedString No = "No";
    public static readonly LocalizedString OK = "OK";
    public static readonly LocalizedString Empty = "Empty";
    public static readonly LocalizedString Closed = "Closed";
    /// <summary>
    /// "%" follows the placeholder, so the value passed under ValueKey should be a bare number.
    /// With the text as written, 40 gives "Opened to 40%". A caller reaching this through Translate
    /// would pass the key as ValueKey, i.e. "VALUE".
    /// </summary>
    public static readonly LocalizedString OpenedTo = "Opened to {[VALUE]}%";
    public static readonly LocalizedString NotAvailable = "Not available";
    public static readonly LocalizedString Value = "Value";
    public static readonly LocalizedString Amount = "Amount";
    public static readonly LocalizedString Capacity = "Capacity";
    public static readonly LocalizedString FillLevel = "Fill level";
    public static readonly LocalizedString LeftIn = "Left in";
    public static readonly LocalizedString Price = "Price";
    public static readonly LocalizedString Funds = "Funds";
    public static readonly LocalizedString Reputation = "Reputation";
    public static readonly LocalizedString Time = "Time";
    public static readonly LocalizedString EmptyVessel = "The vessel is empty";
    public static readonly LocalizedString NoSpaceInInventory = "No space in the inventory";
    public static readonly LocalizedString CannotThrowRubbishOnTutorial = "Rubbish can't be thrown away during the tutorial";
    public static readonly LocalizedString NewEvent = "A new event has begun";
    public static readonly LocalizedString ZeppelinArrived = "The zeppelin has arrived";
    public static readonly LocalizedString ZeppelinIsOnWay = "The zeppelin is on its way";
    public static readonly LocalizedString CloseDoor = "Close the door first";

    #endregion

    #region Ingredients

    public static readonly LocalizedString IngredientsIngredientType = "Ingredient type";
    public static readonly LocalizedString IngredientsIngredientUseType = "Use type";
    public static readonly LocalizedString IngredientsConsistency = "Consistency";
    public static readonly LocalizedString IngredientsPhysicalForm = "Physical form";
    public static readonly LocalizedString IngredientsQuality = "Quality";
    public static readonly LocalizedString IngredientsProductType = "Product type";
    public static readonly LocalizedString IngredientsQuantity = "Quantity";
    public static readonly LocalizedString IngredientsTemperature = "Temperature";
    public static readonly LocalizedString IngredientsTotalWeight = "Total weight";
    public static readonly LocalizedString IngredientsWeight = "Weight";
    public static readonly LocalizedString IngredientFuelBurnTime = "Burn time";
    public static readonly LocalizedString CurrentConsistency = "Current consistency";
    public static readonly LocalizedString CurrentTemperature = "Current temperature";
    public static readonly LocalizedString MatchingRecipeFound = "Matching recipe found";

    #endregion

    #region Machines

    public static readonly LocalizedString CurrentPowerLevel = "Current power level";
    public static readonly LocalizedString CurrentDesign = "Current design";
    public static readonly LocalizedString PossibleUpgrades = "Possible upgrades";
    public static readonly LocalizedString TechnicalStatus = "Technical status";
    public static readonly LocalizedString TightnessLevel = "Tightness level";
    public static readonly LocalizedString NeedsTightening = "Needs tightening";
    public static readonly LocalizedString Tightened = "Tightened";
    /// <summary>
    /// The ITEM placeholder takes whatever text the caller passes. For example, with Key "ITEM" and
    /// Value "Press", Translate returns "Press requires repair" if the translation matches the
    /// term.
    /// </summary>
    public static readonly LocalizedString MachineRequiresRepair = "{[ITEM]} requires repair";
    public static readonly LocalizedString MachineShouldBeTurnedOff = "{[ITEM]} has finished its work and should be turned off";
    public static readonly LocalizedString MachineTightenScrews = "Tighten the screws of {[ITEM]}";
    /// <summary>
    /// Uses both VALUE and VALUE2. A caller passing only one of them leaves the other placeholder
    /// as literal "{[VALUE2]}" text in the result.
    /// </summary>
    public static readonly LocalizedString NotEnoughPowerForPowerLevel = "{[VALUE]} has not enough power for the {[VALUE2]} power level";
    public static readonly LocalizedString MachinePowerLevelPowerless = "{[VALUE]} has no power";
    public static readonly LocalizedString MachinePowerLevelSuboptimal = "{[VALUE]} works below its optimal power";
    public static readonly LocalizedString MachinePowerLevelOptimal = "{[VALUE]} works at optimal power";
    public static readonly LocalizedString MachinePowerLevelOverloaded = "{[VALUE]} is overloaded";
    public static readonly LocalizedString MachinePowerLevelCritical = "{[VALUE]} is at critical power";
    public static readonly LocalizedString FurnaceStarted = "The furnace has started";
    public static readonly LocalizedString FurnaceOutOfFuel = "The furnace is out of fuel";
    public static readonly LocalizedString FuelAddedToFurnace = "{[ITEM]} added to the furnace";
    public static readonly LocalizedString NotEnoughSpaceInFurnace = "Not enough space in the furnace";
    public static readonly LocalizedString AshPitIsAlmostFull = "The ash pit is almost full";
    public static readonly LocalizedString AshPitIsFull = "The ash pit is full";
    public static readonly LocalizedString MelangerBowlNotVertically = "The melanger bowl is not upright";
    public static readonly LocalizedString MelangerStartWorking = "The melanger has started";
    public static readonly LocalizedString MelangerStopWorking = "The melanger has stopped";
    public static readonly LocalizedString TemperingMachineStartWorking = "The tempering machine has started";
    public static readonly LocalizedString TemperingMachineStopWorking = "The tempering machine has stopped";
    public static readonly LocalizedString TemperingProcessFailed = "Tempering process failed";
    public static readonly LocalizedString ThePressStartedWorking = "The press has started";
    public static readonly LocalizedString ThePressStopWorking = "The press has stopped";
    public static readonly LocalizedString ThePressChangingShape = "The press is changing its shape to";
    public static readonly LocalizedString PressCloseHatch = "Close the press hatch first";
    public static readonly LocalizedString PressNoFormsAvailable = "No forms available in the press";
    public static readonly LocalizedString NoShapeSelected = "No shape selected";
    public static readonly LocalizedString WrongShape = "Wrong shape";
    public static readonly LocalizedString SelectPattern = "Select a pattern first";
    public static readonly LocalizedString PackagingMachineStartedWork = "The packaging machine has started";
    public static readonly LocalizedString NoProductToPack = "There is no product to pack";
    public static readonly LocalizedString PickUpThePackedChocolate = "Pick up the packed chocolate";
    public static readonly LocalizedString IcingMachineStartedWork = "The icing machine has started";
    public static readonly LocalizedString IcingMachineStoppedWork = "The icing machine has stopped";
    public static readonly LocalizedString IcingMachineNoFinalProduct = "There is no product in the icing machine";
    public static readonly LocalizedString IcingAlreadyApplied = "Icing has already been applied";
    public static readonly LocalizedString IcingContainerConnected = "Icing container connected";
    public static readonly LocalizedString IcingContainerDisconnected = "Icing container disconnected";
    public static readonly LocalizedString IcingContainerNotConnected = "No icing container is connected";
    public static readonly LocalizedString IcingContainerEmpty = "The icing container is empty";
    public static readonly LocalizedString IcingContainerNotEnoughIcing = "Not enough icing in the container";
    public static readonly LocalizedString IcingContainerInvalidIngredient = "The icing container holds a wrong ingredient";
    public static readonly LocalizedString CloseChocolateVendingMachineDoor = "Close the vending machine door first";
    public static readonly LocalizedString NoProductForSale = "There is no product for sale";
    public static readonly LocalizedString SoldInChocolateVendingMachine = "Sold in the vending machine";

    #endregion

    #region Orders

    public static readonly LocalizedString NewOrder = "New order";
    public static readonly LocalizedString NoOrder = "No order";
    public static readonly LocalizedString OrderSuccessful = "Order completed successfully";
    public static readonly LocalizedString OrderFailed = "Order failed";
    public static readonly LocalizedString CompleteOrder = "Complete order";
    public static readonly LocalizedString FailedOrder = "Failed order";
    public static readonly LocalizedString RejectOrder = "Reject order";
    public static readonly LocalizedString CannotDeclineAnOrder = "An order can't be declined during the tutorial";
    public static readonly LocalizedString CompletedOrders = "Completed orders";
    public static readonly LocalizedString CompletedOrdersOnTime = "Completed orders on time";
    public static readonly LocalizedString MadeChocolate = "Made chocolate";
    public static readonly LocalizedString Difficulty = "Difficulty";
    public static readonly LocalizedString MutedPhone = "The phone is muted";
    public static readonly LocalizedString UnmutedPhone = "The phone is unmuted";
    public static readonly LocalizedString RemindingMutedPhone = "The phone is still muted";
    public static readonly LocalizedString NewAutomation = "New automation";

    #endregion

    #region Robot

    public static readonly LocalizedString NoAvailableAICommands = "No available commands";
    public static readonly LocalizedString RobotPickUpItem = "Picking up {[ITEM]}";
    public static readonly LocalizedString RobotCarryingItem = "Carrying {[ITEM]}";
    public static readonly LocalizedString RobotBroughtItem = "Brought {[ITEM]}";
    public static readonly LocalizedString RobotDroppedItem = "Dropped {[ITEM]}";
    public static readonly LocalizedString RobotDroppedItemToLocation = "Dropped {[ITEM]} at {[LOCATION]}";
    public static readonly LocalizedString RobotUseItem = "Using {[ITEM]}";
    /// <summary>
    /// Two values are filled here, the energy gained and the battery level. The battery value is
    /// placed before a literal "%", so it should be a whole percent such as 80 rather than a
    /// fraction such as 0.8.
    /// </summary>
    public static readonly LocalizedString RobotEnergyCellConsumableUsed = "Energy cell used: +{[VALUE]} energy, battery at {[VALUE2]}%";
    public static readonly LocalizedString RobotIngredientsTransformationSucceeded = "The ingredients were transformed";
    public static readonly LocalizedString RobotIngredientsTransformationFailed = "The ingredients could not be transformed";
    public static readonly LocalizedString RobotCommunicationUpgradeModuleUsed = "Communication module installed";
    public static readonly LocalizedString RobotMovementUpgradeModuleUsed = "Movement module installed";
    public static readonly LocalizedString RobotBatteryUpgradeModuleUsed = "Battery module installed";
    public static readonly LocalizedString RobotItemInteractionUpgradeModuleUsed = "Item interaction module installed";
    public static readonly LocalizedString RobotMachineInteractionUpgradeModuleUsed = "Machine interaction module installed";
    public static readonly LocalizedString TooltipsCancelAllCommands = "Cancel all commands";
    public static readonly LocalizedString TooltipsTurnOffMaintenanceMode = "Turn off maintenance mode";
    public static readonly LocalizedString TooltipsSendRobotToDockingStation = "Send to the docking station";
    public static readonly LocalizedString TooltipsTakeItemTo = "Take item to";
    public static readonly LocalizedString TooltipsUseItemOn = "Use item on";
    public static readonly LocalizedString TooltipsControlItem = "Control";
    public static readonly LocalizedString TooltipsUseItem = "Use";
    public static readonly LocalizedString TooltipsFactoryMaintenance = "Factory maintenance";

    #endregion

    /// <summary>
    /// The term prefix followed by the key, such as an enum value's name.
    /// </summary>
    public static LocalizedString GetTranslation<T>(string prefix, T key)
    {
        // The key is turned into text by interpolation, which uses its ToString: the member name
        // for an enum, "" for null. A null key therefore gives the bare prefix as the term. The
        // resulting string becomes a LocalizedString through I2's implicit conversion, so the term
        // is only looked up when the result is read as a string.
        return $"{prefix}{key}";
    }

    /// <summary>
    /// The translation of the term with each {[Key]} placeholder replaced by its parameter's
    /// value. No parameters leaves the text as translated.
    /// </summary>
    public static string Translate(LocalizedString term, params TranslationParameter[] parameters)
    {
        // Reading the LocalizedString as a string performs the lookup in the current language.
        // Each call to Translate therefore reflects the language active at that moment.
        string text = term;
        // A null text is returned as is. A null parameters array, which an explicit null argument
        // produces, returns the translated text unchanged, the same as passing no parameters.
        if (text == null || parameters == null)
            return text;

        // Parameters are applied in the order given, each replacing every occurrence of its
        // placeholder. A text using "{[ITEM]}" twice gets the same value in both places.
        foreach (TranslationParameter parameter in parameters)
        {
            // Null entries in the array are skipped, so the other parameters are still applied.
            // The doubled braces in the interpolated pattern stand for literal braces, so a Key of
            // "ITEM" builds exactly "{[ITEM]}".
            if (parameter != null)
                text = text.Replace($"{{[{parameter.Key}]}}", parameter.Value);
        }

        // A placeholder with no matching parameter stays in the returned text unchanged.
        return text;
    }

    /// <summary>
    /// Builds "Machines/" plus the name exactly as given, spaces and case included, so the name has
    /// to match the term's spelling in the localization source.
    /// </summary>
    public static LocalizedString GetMachine(string machineName)
    {
        return GetTranslation(MachinesPrefix, machineName);
    }

    /// <summary>
    /// The location's ToString follows LocationsPrefix, which for an enum is the member name.
    /// Renaming an enum member therefore changes the term that is looked up.
    /// </summary>
    public static LocalizedString GetLocation(LocationType locationType)
    {
        return GetTranslation(LocationsPrefix, locationType);
    }
}
