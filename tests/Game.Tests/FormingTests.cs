using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FormingTests
{
    private static T Find<T>(string name) where T : Component =>
        EngineLoop.AllGameObjects().First(item => item.name == name).GetComponent<T>();

    private static bool Shown(string text) => Output.Lines.Any(line => line.Contains(text));

    private static void Use(string target) => InputPlayer.Run($"walk {target}", $"look {target}", "press Interaction", "wait 0.2");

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

    // F6 mistake: used through a part without item data, the chocolate is not taken and nothing is tested.
    [Fact]
    public void TestingMachineIgnoresCallerWithoutItemData()
    {
        InputPlayer.Play();
        Use("Chocolate Sample");
        ServiceLocator chocolate = Find<ServiceLocator>("Chocolate Sample");
        Find<UseIngredientOnMachineAction>("TestingMachineTank").Perform(null, Find<ServiceLocator>("TestingMachine"), chocolate);
        Use("TestingPressureButton");
        InputPlayer.Wait(4f);
        Assert.False(Shown("Czekolada gotowa!"));
    }

    private static PressSelectShapeItem OpenShapeWindow(string layout)
    {
        InputPlayer.Play();
        Use("PressShapeSelector");
        return Object.FindObjectsOfType<PressSelectShapeItem>().First(item => item.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == layout);
    }

    // F1: the shape selector lists the layouts; one for the press's base shape is chosen.
    [Fact]
    public void PressTakesTheChosenDesign()
    {
        OpenShapeWindow("Plain Bar").GetComponent<Button>().onClick.Invoke();
        Assert.True(Shown("The press is changing its shape to Plain Bar"));
        Assert.True(Shown("Closed Press Select Shape"));
    }

    // F1 mistake: a layout for another base shape is listed but cannot be clicked.
    [Fact]
    public void PressLayoutForAnotherShapeIsNotClickable()
    {
        Assert.False(OpenShapeWindow("Plain Square").GetComponent<Button>().interactable);
    }

    private static PressForm[] PressForms => Find<Transform>("PressFormShapeRectangle").GetComponentsInChildren<PressForm>();

    private static void PowerUp() => Object.FindObjectOfType<PowerManager>().UpdatePower(1f, 2f);

    /// <summary>Turns a control by hand all the way up (1) or down (0): hold Interaction on it and move the view.</summary>
    private static void Pull(string control, float value) =>
        InputPlayer.Run($"walk {control}", $"look {control}", $"axis Look Horizontal {(value > 0.5f ? 3 : -3)}", $"look {control}",
            "hold Interaction 2.5", "axis Look Horizontal 0", "wait 0.1");

    /// <summary>Chooses the bar design, fills both forms from the jug and runs the press once.</summary>
    private static PressForm[] MakeBars(bool powerFailsAtTheEnd = false, bool wasteInFirstForm = false)
    {
        OpenShapeWindow("Plain Bar").GetComponent<Button>().onClick.Invoke();
        PowerUp();
        PressForm[] forms = PressForms;
        foreach (PressForm form in forms)
            Assert.True(((IPourable)Find<IngredientContainer>("Chocolate Jug")).Pour(form, 60));
        if (wasteInFirstForm)
            Assert.True(((IFillable)forms[0]).TryFillBy(new IngredientParameters(IngredientType.BurntIngredient, IngredientUseType.Waste,
                IngredientQuality.Defective, Consistency.Whole, PhysicalForm.Solid, 10, 10, 60f)));
        Pull("PressLever", 1f);
        InputPlayer.Wait(4f);
        Assert.True(Shown("Press has finished its work and should be turned off"));
        if (powerFailsAtTheEnd)
            Object.FindObjectOfType<PowerManager>().UpdatePower(0f, 2f);
        else
            Pull("PressLever", 0f);
        InputPlayer.Wait(1.5f);
        return forms;
    }

    private static FinalProduct BarOn(PressForm form) => form.GetComponent<FinalProductDropItemTarget>().FinalProduct;

    // F2: with a design chosen and chocolate in both forms, a run of the press makes one bar per form.
    [Fact]
    public void PressMakesOneBarPerForm()
    {
        FinalProduct[] bars = MakeBars().Select(BarOn).ToArray();
        Assert.All(bars, Assert.NotNull);
        Assert.Equal(2, bars.Distinct().Count());
    }

    // F2 rule: a power failure once the pressing is done still stops the press and turns out the bars.
    [Fact]
    public void PressTurnsOutBarsWhenPowerFailsAfterPressing()
    {
        Assert.All(MakeBars(powerFailsAtTheEnd: true), form => Assert.NotNull(BarOn(form)));
        Assert.True(Shown("The press has stopped"));
    }

    // F2 rule: chocolate mixed with waste comes out as defective mass that still holds what went in.
    [Fact]
    public void PressedWasteMixKeepsItsContents()
    {
        FinalProduct bar = BarOn(MakeBars(wasteInFirstForm: true)[0]);
        Assert.True(IngredientUtilities.TryGetIngredientParameterForType(bar.IngredientParameters.IngredientsInside, IngredientType.UnusableMass, out IngredientParameters mass));
        Assert.Equal(2, mass.IngredientsInside.Count);
    }

    // F2 mistakes: no shape chosen, the hatch open, no forms unlocked: each start is refused.
    [Fact]
    public void PressRefusesToStartWithoutShapeClosedHatchOrForms()
    {
        InputPlayer.Play();
        PowerUp();
        Pull("PressLever", 1f);
        Assert.True(Shown("No shape selected"));
        Use("PressShapeSelector");
        Object.FindObjectsOfType<PressSelectShapeItem>().First(item => item.GetComponent<Button>().interactable).GetComponent<Button>().onClick.Invoke();
        Pull("PressHatch", 1f);
        InputPlayer.Wait(1f);
        Pull("PressLever", 1f);
        Assert.True(Shown("Close the press hatch first"));
        Object.FindObjectOfType<ProgressionManager>().LockUpgrade(UnlockType.PressFormShapeRectangle);
        InputPlayer.Wait(1f);
        Pull("PressLever", 1f);
        Assert.True(Shown("No forms available in the press"));
        Assert.All(PressForms, form => Assert.Null(form.GetComponent<FinalProductDropItemTarget>().FinalProduct));
    }

    private static string[] Tip(string target, float lookInput, float seconds) =>
        new[] { $"walk {target}", $"look {target}", $"axis Look Vertical {lookInput}", $"look {target}", $"hold Interaction {seconds}", "axis Look Vertical 0", "wait 0.2" };

    /// <summary>Fills the syringe with caramel at the pouring area and pushes it into the press's filling spot.</summary>
    private static void SyringeIntoSpot(float push) =>
        InputPlayer.Run(Tip("CaramelBowl", 0.3f, 0.6f).Concat(Tip("FormingPressFillingSpot", push, 0.3f)).ToArray());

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
        ((ICleanable)spot).Clean(false);
        Assert.False(spot.Failed);
        Assert.Equal(0, spot.Amount.Value);
    }

    /// <summary>Carries a new bar from the press to the icing machine and sets the icing container in its slot.</summary>
    private static FinalProduct BarOnIcingMachine(int icing)
    {
        MakeBars();
        Find<IngredientContainer>("Icing Container").Amount.Value = icing;
        Find<IngredientContainer>("Icing Container").IngredientsParameters[0].Amount.Value = icing;
        Use("Pressed Bar(Clone)");
        FinalProduct bar = Object.FindObjectOfType<PlayerInteraction>().ItemInHand.GetComponent<FinalProduct>();
        Use("IcingArea");
        InputPlayer.Wait(1f);
        Use("Icing Container");
        Use("IcingContainerSlot");
        InputPlayer.Wait(1f);
        return bar;
    }

    // F4: the icing machine pipes icing from the container onto the bar.
    [Fact]
    public void IcingMachineIcesTheBar()
    {
        FinalProduct bar = BarOnIcingMachine(50);
        Pull("IcingLever", 1f);
        InputPlayer.Wait(6f);
        Assert.True(Shown("The icing machine has stopped"));
        Assert.True(bar.IngredientParameters.TryGetIngredientParameterForUseType(IngredientUseType.Icing, out _));
    }

    // F4 mistake: an empty icing container does not start the machine.
    [Fact]
    public void IcingMachineRefusesAnEmptyContainer()
    {
        BarOnIcingMachine(0);
        Pull("IcingLever", 1f);
        Assert.True(Shown("The icing container is empty"));
    }

    // F4 rule: with no nozzle fitted the machine stops at once and applies nothing, rather than running on.
    [Fact]
    public void IcingMachineWithoutNozzleStops()
    {
        FinalProduct bar = BarOnIcingMachine(50);
        Object.FindObjectOfType<ProgressionManager>().LockUpgrade(UnlockType.IcingNozzleCircle);
        Pull("IcingLever", 1f);
        InputPlayer.Wait(1f);
        Assert.True(Shown("The icing machine has stopped"));
        Assert.False(bar.IngredientParameters.TryGetIngredientParameterForUseType(IngredientUseType.Icing, out _));
    }

    /// <summary>Carries a new bar from the press onto the packing area; a box design made in the packaging editor is saved.</summary>
    private static FinalProduct BarOnPackingArea()
    {
        MakeBars();
        Object.FindObjectOfType<DesignerManager>().AddPackagingLayout(new PackagingLayoutSaveInfo
            { PackagingName = "Plain Bar Box", PackageGuid = "package-Bar Box", PackageType = PackageType.Rectangle, PaperPattern = PaperPattern.Pattern1 });
        Use("Pressed Bar(Clone)");
        FinalProduct bar = Object.FindObjectOfType<PlayerInteraction>().ItemInHand.GetComponent<FinalProduct>();
        Use("PackingArea");
        InputPlayer.Wait(1f);
        return bar;
    }

    private static void ChoosePackagingDesign()
    {
        Use("PackagingDesignSelector");
        Object.FindObjectsOfType<PackingElementUI>().First(item => item.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == "Plain Bar Box")
            .GetComponent<Button>().onClick.Invoke();
    }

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

    // F5 mistakes: no design chosen, then a packed bar, refuse a start; with no product the design window stays shut.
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
        InputPlayer.Play();
        PowerUp();
        Pull("PackagingLever", 1f);
        Assert.True(Shown("There is no product to pack"));
    }
}
