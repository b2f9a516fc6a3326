/// <summary>
/// Something shown to the player under an action tooltip (an action, a robot menu entry).
/// </summary>
public interface IHasTooltip
{
    IActionTooltip Tooltip { get; set; }
}
