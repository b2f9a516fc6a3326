/*
 * Confirmation window for a cleaning action. The owner passes a close callback through
 * InitializeWindow and the action through InitializeAction. AcceptButton runs the action's Clean
 * and then closes, while BackButton only closes.
 */
using UnityEngine;
using UnityEngine.Events;

public class CleanUpUI : MonoBehaviour, IWindow
{
    private UnityAction _onBack;
    private CleanAction _action;
    
    #region Properties
    
    public bool CanBeClosedByManager { get; set; }
    public bool IsOnTop { get; set; }
    public WindowManager Manager { get; set; }
    public GameObject MyObject => gameObject;
    public int Priority { get; set; }
    public bool ShouldActivateCursor { get; set; } = true;
    public bool ShouldDeactivateCrosshair { get; set; } = true;
    
    #endregion

    public void AcceptButton()
    {
        // Both calls are null-conditional, so before either Initialize call the buttons do
        // nothing.
        _action?.Clean();
        _onBack?.Invoke();
    }

    public void BackButton()
    {
        _onBack?.Invoke();
    }

    public void InitializeWindow(UnityAction onBack)
    {
        _onBack = onBack;
    }
    
    public void InitializeAction(CleanAction cleanAction)
    {
        _action = cleanAction;
    }
}
