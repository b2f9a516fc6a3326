/// <summary>
/// Parameter kinds with explicit values from 0 to 19 and None as 0, covering amounts, statuses,
/// comparisons, item and location types, triggers, service locators, and chocolate and fuel
/// properties.
/// </summary>
public enum ParameterType
{
    None = 0,
    Amount = 1,
    Status = 2,
    ComparisonType = 3,
    ItemType = 4,
    LocationType = 5,
    TriggerType = 6,
    TriggerValue = 7,
    ItemServiceLocator = 8,
    ValueToPass = 9,
    CocoaType = 10,
    Consistency = 11,
    PhysicalForm = 12,
    IsTempered = 13,
    FuelType = 14,
    EnergyOutput = 15,
    ChocolateType = 16,
    FinalProductType = 17,
    IsCrystallized = 18,
    IsSuitableForFilling = 19
}
