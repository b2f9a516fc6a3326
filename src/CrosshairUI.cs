using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The crosshair window: the centre mark and the direction arrows shown while a control is
/// operated.
/// </summary>
public class CrosshairUI : MonoBehaviour, IWindow
{
    [SerializeField] private GameObject _crosshair;
    [SerializeField] private List<CrosshairArrow> _arrows = new();

    public WindowManager Manager { get; set; }
    public GameObject MyObject => gameObject;
    public int Priority { get; set; }
    public bool CanBeClosedByManager { get; set; }
    public bool IsOnTop { get; set; }
    public bool ShouldActivateCursor { get; set; }
    public bool ShouldDeactivateCrosshair { get; set; }

    public void ToggleCrosshair(bool toggle)
    {
        if (_crosshair != null)
            _crosshair.SetActive(toggle);
    }

    public void DisableArrows()
    {
        foreach (CrosshairArrow arrow in _arrows)
            arrow.ToggleArrow(false);
    }

    /// <summary>
    /// Shows every arrow of the given type; arrows of other types keep their state, so a
    /// horizontal and a vertical arrow can show together.
    /// </summary>
    public void ActiveToggleArrow(CrosshairArrowType arrowType)
    {
        foreach (CrosshairArrow arrow in _arrows)
        {
            if (arrow.ArrowType == arrowType)
                arrow.ToggleArrow(true);
        }
    }
}
