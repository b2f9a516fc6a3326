using System.Linq;

/// <summary>Input lines that use, tip and pull things, and that make bars at the press and pack one, played by the pouring, forming and orders tests.</summary>
public static class Making
{
    public static string[] Use(string target, float seconds = 0.2f) => new[] { $"walk {target}", $"look {target}", "press Interaction", $"wait {seconds}" };

    /// <summary>Turns a control by hand all the way up (1) or down (0): hold Interaction on it and move the view.</summary>
    public static string[] Pull(string control, float value) =>
        new[] { $"walk {control}", $"look {control}", $"axis Look Horizontal {(value > 0.5f ? 3 : -3)}", $"look {control}", "hold Interaction 2.5", "axis Look Horizontal 0", "wait 0.1" };

    /// <summary>Holds Interaction on the target while the vertical look input moves the held container's pouring lever.</summary>
    public static string[] Tip(string target, float lookInput, float seconds) =>
        new[] { $"walk {target}", $"look {target}", $"axis Look Vertical {lookInput}", $"look {target}", $"hold Interaction {seconds}", "axis Look Vertical 0", "wait 0.2" };

    public static readonly string[] SetDown = { "walk Tool Stand", "look Tool Stand", "press Interaction", "wait 1.2" };

    public static readonly string[] FuelTheFurnace =
    {
        "walk Coal", "look Coal", "press Interaction", "wait 0.3", "walk Furnace", "look Furnace", "press Interaction", "wait 1",
        "walk Coal 3", "look Coal 3", "press Interaction", "wait 0.3", "walk Furnace", "look Furnace", "press Interaction", "wait 1"
    };

    // The window lists the press's own base shape first: its first item is the plain bar.
    public static readonly string[] ChooseBarDesign = { "walk PressShapeSelector", "look PressShapeSelector", "press Interaction", "click Press Select Shape Item(Clone)" };

    /// <summary>Lights the furnace, chooses the bar design, pours chocolate from the jug into both forms and runs the press until it has finished.</summary>
    public static readonly string[] RunThePress = FuelTheFurnace.Concat(ChooseBarDesign).Concat(Use("Chocolate Jug")).Concat(Tip("PressForm1", 1f, 3f))
        .Append("wait 1.5").Concat(Tip("PressForm2", 1f, 3f)).Concat(SetDown).Concat(Pull("PressLever", 1f)).Append("wait 4").ToArray();

    public static readonly string[] StopThePress = Pull("PressLever", 0f).Append("wait 1.5").ToArray();

    public static readonly string[] SavePackagingDesign =
        { "walk PackagingDesignTable", "look PackagingDesignTable", "press Interaction", "wait 0.2", "click Design Save Load", "click Design Save", "wait 0.2", "press Abort", "wait 0.3" };

    public static readonly string[] BarOnPackingArea = Use("Pressed Bar(Clone)").Concat(Use("PackingArea")).Append("wait 1").ToArray();

    public static readonly string[] ChoosePackagingDesign = Use("PackagingDesignSelector").Append("click Packing Select Design Item(Clone)").ToArray();

    /// <summary>From the start: saves a box design, makes two bars and packs the first; it is left on the packing area, the other on its form.</summary>
    public static readonly string[] PackABar = SavePackagingDesign.Concat(RunThePress).Concat(StopThePress).Concat(BarOnPackingArea)
        .Concat(ChoosePackagingDesign).Concat(Pull("PackagingLever", 1f)).Append("wait 3").ToArray();
}
