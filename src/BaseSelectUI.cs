/*
 * Abstract base for selection windows run by a WindowManager, with a DesignerManager obtained
 * through the service locator. CloseThisWindow asks the manager to delete the window, and
 * OnDeleteWindow runs the back action.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public abstract class BaseSelectUI : MonoBehaviour, IWindow, IServiceLocatorComponent
{
    [ServiceLocatorComponent(notNull: true, isSearchedInChilds: false)]
    protected DesignerManager _designerManager;
    protected UnityAction _onBack;

    [SerializeField] protected Button _backButton;
    [SerializeField] protected Transform _contentParent;

    public ServiceLocator MyServiceLocator { get; set; }
    public WindowManager Manager { get; set; }
    public GameObject MyObject => gameObject;
    public int Priority { get; set; }

    public bool CanBeClosedByManager { get; set; } = true;

    public bool IsOnTop { get; set; } = true;

    public bool ShouldActivateCursor { get; set; } = true;
    public bool ShouldDeactivateCrosshair { get; set; } = true;

    // destroys this window
    public void CloseThisWindow()
    {
        Manager.DeleteWindow(this);
    }

    // does when window is destroyed
    public void OnDeleteWindow()
    {
        // No null check, so subclasses must assign _onBack before the window is deleted.
        _onBack.Invoke();
    }
}
