/*
 * Carries only IWindow settings: it exposes its own GameObject and defaults to priority 100,
 * staying on top, closable by the manager and showing the cursor.
 */
using UnityEngine;

public class CreditsWindow : MonoBehaviour, IWindow
{
    #region IWindow

    public WindowManager Manager { get; set; }
    public GameObject MyObject => gameObject;
    public bool ShouldDeactivateCrosshair { get; set; }
    public int Priority { get; set; } = 100;
    public bool CanBeClosedByManager { get; set; } = true;
    public bool IsOnTop { get; set; } = true;
    public bool ShouldActivateCursor { get; set; } = true;

    #endregion
}
