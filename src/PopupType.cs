/// <summary>
/// Popup identifiers with explicit values from 0 to 41 and None as 0. Values are pinned, so a new
/// entry needs an unused number. Related popups are not grouped by value: the tempering machine
/// ones sit at 14 and 18 to 20, and the topping machine ones at 28, 35 and 36.
/// </summary>
public enum PopupType
{
    None = 0,
    Tutorial = 1,
    Power = 2,
    Pouring = 3,
    Mortar = 4,
    Garbage = 5,
    GameOver = 6,
    EndDemo = 7,
    UnusableMassCreated = 8,
    Tutorial2 = 9,
    Nougat = 10,
    EndPrologue = 11,
    Tempering = 12,
    Melanger = 13,
    TemperingMachine = 14,
    MelangerPower = 15,
    MelangerConsistency = 16,
    MelangerTemperature = 17,
    TemperingMachinePower = 18,
    TemperingMachineFunnel = 19,
    TemperingMachineTemperature = 20,
    FurnaceAitVentAshPit = 21,
    HeatingAndMixing = 22,
    PressFillingSpots = 23,
    PressFillingTank = 24,
    BurntIngredient = 25,
    PrecisionImportant = 26,
    HeaterThermostat = 27,
    ToppingMachine = 28,
    VendingMachine = 29,
    VendingMachineShelvs = 30,
    VendingMachineBilboard = 31,
    Press = 32,
    PressMolds = 33,
    PackingMachine = 34,
    ToppingMachineNozzle = 35,
    ToppingMachineSecondToppingArea = 36,
    ShippingMachine = 37,
    Heater = 38,
    CriticOrders = 39,
    MixedChocolateTypes = 40,
    HandcraftedIngredients= 41
}
