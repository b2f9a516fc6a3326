using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FormingTests
{
    private static T Find<T>(string name) where T : Component =>
        EngineLoop.AllGameObjects().First(item => item.name == name).GetComponent<T>();

    private static bool Shown(string text) => Output.Lines.Any(line => line.Contains(text));

    /// <summary>Starts the game in a variant of the scene, as InputPlayer.Play starts the plain one.</summary>
    private static void Start(System.Action<FactoryScene> variant)
    {
        Output.Start();
        Output.Watch(FactoryScene.Build(variant));
    }

    private static void Use(string target) => InputPlayer.Run(Making.Use(target));

    // F6: chocolate into the tank, pressure from the button: the machine reports the chocolate ready.
    [Fact]
    public void TestingMachineReportsChocolateReadyUnderPressure()
    {
        InputPlayer.Play();
        Use("Chocolate Sample");
        Use("TestingMachineTank");
        Use("TestingPressureButton");
        InputPlayer.Wait(4f);
        Assert.True(Shown("Czekolada gotowa!"));
    }

    // F6 mistake: a caller without item data (the machine's body, not its tank or valve) loads no chocolate.
    [Fact]
    public void TestingMachineIgnoresCallerWithoutItemData()
    {
        InputPlayer.Play();
        Assert.False(Find<TestingMachine>("TestingMachine").UseIngredientOnMachine(Find<IngredientChocolate>("Chocolate Sample"), Find<ServiceLocator>("TestingMachine")));
    }

    private static PressSelectShapeItem OpenShapeWindow(string layout)
    {
        Use("PressShapeSelector");
        return Object.FindObjectsOfType<PressSelectShapeItem>().First(item => item.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == layout);
    }

    // F1: the shape selector lists the layouts; one for the press's base shape is chosen.
    [Fact]
    public void PressTakesTheChosenDesign()
    {
        InputPlayer.Play(Making.ChooseBarDesign);
        Assert.True(Shown("The press is changing its shape to Plain Bar"));
        Assert.True(Shown("Closed Press Select Shape"));
    }

    // F1 mistake: a layout for another base shape is listed but cannot be clicked.
    [Fact]
    public void PressLayoutForAnotherShapeIsNotClickable()
    {
        InputPlayer.Play();
        Assert.False(OpenShapeWindow("Plain Square").GetComponent<Button>().interactable);
    }

    private static PressForm[] PressForms => Find<Transform>("PressFormShapeRectangle").GetComponentsInChildren<PressForm>();

    private static void Pull(string control, float value) => InputPlayer.Run(Making.Pull(control, value));

    /// <summary>Chooses the bar design, lights the furnace, pours chocolate from the jug into both forms and runs the press once.</summary>
    private static PressForm[] MakeBars(System.Action<FactoryScene> variant = null, params string[] first)
    {
        Start(variant);
        InputPlayer.Run(first);
        InputPlayer.Run(Making.RunThePress);
        Assert.True(Shown("Press has finished its work and should be turned off"));
        InputPlayer.Run(Making.StopThePress);
        return PressForms;
    }

    private static FinalProduct BarOn(PressForm form) => form.GetComponent<FinalProductDropItemTarget>().FinalProduct;

    // F2: with a design chosen, power from the furnace and chocolate poured into both forms, a run of the press makes one bar per form.
    [Fact]
    public void PressMakesOneBarPerForm()
    {
        FinalProduct[] bars = MakeBars().Select(BarOn).ToArray();
        Assert.All(bars, bar => Assert.Equal(IngredientType.ChocolateBar, bar.IngredientParameters.Type));
        Assert.Equal(2, bars.Distinct().Count());
        Assert.All(bars, bar => Assert.InRange(bar.IngredientParameters.Amount.Value, 55, 70));
    }

    // F2 mistakes: no shape chosen, the hatch open, no forms unlocked: each start is refused.
    [Fact]
    public void PressRefusesToStartWithoutShapeClosedHatchOrForms()
    {
        InputPlayer.Play(Making.FuelTheFurnace);
        Pull("PressLever", 1f);
        Assert.True(Shown("No shape selected"));
        InputPlayer.Run(Making.ChooseBarDesign);
        Pull("PressHatch", 1f);
        InputPlayer.Wait(1f);
        Pull("PressLever", 1f);
        Assert.True(Shown("Close the press hatch first"));

        Start(scene => scene.WithoutUpgrade(UnlockType.PressFormShapeRectangle));
        InputPlayer.Run(Making.FuelTheFurnace);
        Pull("PressLever", 1f);
        Assert.True(Shown("No forms available in the press"));
        Assert.All(PressForms, form => Assert.Null(form.GetComponent<FinalProductDropItemTarget>().FinalProduct));
    }

    /// <summary>Fills the syringe with caramel at the pouring area and pushes it into the press's filling spot.</summary>
    private static void SyringeIntoSpot(float push) =>
        InputPlayer.Run(Making.Tip("CaramelBowl", 0.3f, 0.6f).Concat(Making.Tip("FormingPressFillingSpot", push, 0.3f)).ToArray());

    private static FormingPressFillingSpot OverfillSpot()
    {
        InputPlayer.Play("walk Syringe", "look Syringe", "press Interaction", "wait 0.3");
        var spot = Find<FormingPressFillingSpot>("FormingPressFillingSpot");
        SyringeIntoSpot(-0.3f);
        Assert.Equal(9, spot.Amount.Value);
        Assert.True(Find<SliderController>("FillingSpotPiston").Value.Value > 0f);
        Assert.False(spot.Failed);
        SyringeIntoSpot(-1f);
        Assert.True(spot.Failed);
        return spot;
    }

    // F3: the syringe's filling raises the spot's pressure; a second load pushed in fast breaks it.
    [Fact]
    public void FillingSpotPressureRisesAndOverfillBreaksIt()
    {
        OverfillSpot();
    }

    // F3 mistake: a broken spot refuses the syringe.
    [Fact]
    public void BrokenFillingSpotRefusesTheSyringe()
    {
        FormingPressFillingSpot spot = OverfillSpot();
        InputPlayer.Run("look CaramelBowl", "look FormingPressFillingSpot");
        Assert.Null(Object.FindObjectOfType<PlayerInteraction>().GetAvailableAction(InteractionType.PrimaryInteraction));
        spot.CanBeInteractedWith(out var reasons, null, Find<ServiceLocator>("Syringe"));
        Assert.Contains(FailureReason.Broken, reasons);
    }

    // F3 with F9: cleaning a broken spot empties it and makes it whole again.
    [Fact]
    public void CleaningABrokenFillingSpotMendsIt()
    {
        FormingPressFillingSpot spot = OverfillSpot();
        InputPlayer.Run(Making.SetDown);
        Use("FormingPressFillingSpot");
        Assert.False(spot.Failed);
        Assert.Equal(0, spot.Amount.Value);
    }

    /// <summary>Carries a new bar from the press to the icing machine and sets the icing container in its slot.</summary>
    private static FinalProduct BarOnIcingMachine(System.Action<FactoryScene> variant = null)
    {
        MakeBars(variant);
        Use("Pressed Bar(Clone)");
        FinalProduct bar = Object.FindObjectOfType<PlayerInteraction>().ItemInHand.GetComponent<FinalProduct>();
        Use("IcingArea");
        InputPlayer.Wait(1f);
        Use("Icing Container");
        Use("IcingContainerSlot");
        InputPlayer.Wait(1f);
        return bar;
    }

    // F4: the icing machine pipes icing from the container onto the bar, which keeps its own chocolate.
    [Fact]
    public void IcingMachineIcesTheBar()
    {
        FinalProduct bar = BarOnIcingMachine();
        int pressed = bar.IngredientParameters.Amount.Value;
        Pull("IcingLever", 1f);
        InputPlayer.Wait(6f);
        Assert.True(Shown("The icing machine has stopped"));
        Assert.True(bar.IngredientParameters.TryGetIngredientParameterForUseType(IngredientUseType.Icing, out IngredientParameters icing));
        Assert.Equal(pressed + icing.Amount.Value, bar.IngredientParameters.Amount.Value);
    }

    // F4 mistake: an empty icing container does not start the machine.
    [Fact]
    public void IcingMachineRefusesAnEmptyContainer()
    {
        BarOnIcingMachine(scene => scene.WithIcing(0));
        Pull("IcingLever", 1f);
        Assert.True(Shown("The icing container is empty"));
    }

    // F4 rule: with no nozzle fitted the machine applies nothing and does not start, so the bar
    // stays free to take.
    [Fact]
    public void IcingMachineWithoutNozzleAppliesNothing()
    {
        FinalProduct bar = BarOnIcingMachine(scene => scene.WithoutUpgrade(UnlockType.IcingNozzleCircle));
        Pull("IcingLever", 1f);
        InputPlayer.Wait(6f);
        Assert.False(Shown("The icing machine has stopped"));
        Assert.False(bar.IngredientParameters.TryGetIngredientParameterForUseType(IngredientUseType.Icing, out _));
        Use("IcingArea");
        Assert.Equal(bar, Object.FindObjectOfType<PlayerInteraction>().ItemInHand?.GetComponent<FinalProduct>());
    }

    /// <summary>Saves a box design in the packaging editor, makes bars and carries a new bar from the press onto the packing area.</summary>
    private static FinalProduct BarOnPackingArea()
    {
        MakeBars(null, Making.SavePackagingDesign);
        Use("Pressed Bar(Clone)");
        FinalProduct bar = Object.FindObjectOfType<PlayerInteraction>().ItemInHand.GetComponent<FinalProduct>();
        Use("PackingArea");
        InputPlayer.Wait(1f);
        return bar;
    }

    private static void ChoosePackagingDesign() => InputPlayer.Run(Making.ChoosePackagingDesign);

    // F5: with a box design chosen, a pull of the lever packs the bar on the packing area.
    [Fact]
    public void PackagingMachinePacksTheBar()
    {
        FinalProduct bar = BarOnPackingArea();
        ChoosePackagingDesign();
        Pull("PackagingLever", 1f);
        InputPlayer.Wait(3f);
        Assert.True(bar.IsPackaged);
        Assert.Equal("Packed Chocolate Bar", bar.GetComponent<ItemDataContainer>().ItemData.Id);
    }

    // F5 mistakes: no design chosen, then a packed bar, refuse a start.
    [Fact]
    public void PackagingMachineRefusesWithoutDesignOrWhenPacked()
    {
        FinalProduct bar = BarOnPackingArea();
        Pull("PackagingLever", 1f);
        Assert.True(Shown("Select a pattern first"));
        InputPlayer.Wait(1.5f);
        ChoosePackagingDesign();
        Pull("PackagingLever", 1f);
        InputPlayer.Wait(4f);
        Assert.True(bar.IsPackaged);
        Output.Lines.Clear();
        Pull("PackagingLever", 1f);
        Assert.True(Shown("Pick up the packed chocolate"));
    }

    // F5 mistake: with nothing on the packing area the machine reports no product.
    [Fact]
    public void PackagingMachineRefusesWithoutProduct()
    {
        InputPlayer.Play(Making.FuelTheFurnace);
        Pull("PackagingLever", 1f);
        Assert.True(Shown("There is no product to pack"));
    }
}
