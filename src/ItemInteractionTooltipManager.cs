using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the item tooltips shown in the world, one per tooltip point, and tells the UI when one
/// is shown or hidden.
/// </summary>
public class ItemInteractionTooltipManager : MonoBehaviour, IServiceLocatorComponent
{
    private readonly Dictionary<ITooltipPoint, IItemInteractionTooltip> _shownTooltips = new Dictionary<ITooltipPoint, IItemInteractionTooltip>();

    public ServiceLocator MyServiceLocator { get; set; }

    public event Action<ITooltipPoint, IItemInteractionTooltip> OnShowTooltip;
    public event Action<ITooltipPoint> OnHideTooltip;

    /// <summary>
    /// A second tooltip for the same point replaces the first.
    /// </summary>
    public void ShowTooltip(ITooltipPoint tooltipPoint, IItemInteractionTooltip tooltip)
    {
        if (tooltipPoint == null || tooltip == null)
            return;

        tooltipPoint.UpdatePosition();
        _shownTooltips[tooltipPoint] = tooltip;
        OnShowTooltip?.Invoke(tooltipPoint, tooltip);
    }

    /// <summary>
    /// Hiding a point that shows nothing does nothing.
    /// </summary>
    public void HideTooltip(ITooltipPoint tooltipPoint)
    {
        if (tooltipPoint == null || !_shownTooltips.Remove(tooltipPoint))
            return;

        OnHideTooltip?.Invoke(tooltipPoint);
    }
}
