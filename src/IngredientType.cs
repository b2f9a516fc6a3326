/// <summary>
/// Ingredient and product kinds, with explicit values from 0 to 53 and None as 0. Besides raw
/// ingredients, it names intermediate and end states such as CocoaMass, UnusableMass,
/// BurntIngredient, the ganaches, fillings and icings, and also Temperature at 26. Because every
/// value is pinned, a new member needs an unused number; reusing one would make two names share the
/// same value.
/// </summary>
public enum IngredientType
{
    None = 0,
    Milk = 1,
    CocoaButter = 2,
    Cocoa = 3,
    Sugar = 4,
    Salt = 5,
    Vanilla = 6,
    Strawberry = 7,
    Toffee = 8,
    Caramel = 9,
    Hazelnut = 10,
    Peanut = 11,
    Coconut = 12,
    Cinnamon = 13,
    Alcohol = 14,
    Honey = 15,
    Egg = 16,
    Almond = 17,
    Pistachio = 18,
    MixedNuts = 19,
    FinalProduct = 20,
    ChocolateBar = 21,
    CocoaMass = 22,
    UnusableMass = 23,
    Chocolate = 24,
    Coffee = 25,
    Temperature = 26,
    Banana = 27,
    Raspberry = 28,
    Macadamia = 29,
    Crystals = 30,
    Butter = 31,
    HeavyCream = 32,
    UnfermentedCocoa = 33,
    CertifiedCocoa = 34,
    CaneSugar = 35,
    RaspberryGanache = 36,
    BananaGanache = 37,
    StrawberryGanache = 38,
    CinnamonGanache = 39,
    CoffeeGanache = 40,
    CaramelFilling = 41,
    AlmondFilling = 42,
    PistachioFilling = 43,
    AlmondFlour = 44,
    BurntSugar = 45,
    BurntIngredient = 46,
    ChocolateIcing = 47,
    CoffeeIcing = 48,
    RaspberryIcing = 49,
    VeganIcing = 50,
    LemonZest = 51,
    CoconutMilk = 52,
    SaltedCaramelIcing = 53
}
