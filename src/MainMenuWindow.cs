/*
 * A window with no behaviour of its own that registers as a service-locator component. By default
 * it shows the cursor and hides the crosshair, while CanBeClosedByManager stays false.
 */
using UnityEngine;

public class MainMenuWindow : MonoBehaviour, IWindow, IServiceLocatorComponent {
    public WindowManager Manager { get ; set; }
    public GameObject MyObject => this.gameObject;
    public int Priority { get; set; }
    public bool CanBeClosedByManager { get; set; }
    public bool IsOnTop { get ; set; }
    public ServiceLocator MyServiceLocator { get; set; }
    public bool ShouldActivateCursor { get; set; } = true;
    public bool ShouldDeactivateCrosshair { get; set; } = true;
}
