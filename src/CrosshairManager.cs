/*
 * Creates one crosshair window from the assigned prefab through WindowManager in CustomStart, then
 * forwards toggle and arrow calls to that instance.
 */
using UnityEngine;

public class CrosshairManager : MonoBehaviour,IServiceLocatorComponent, IStartable
{
    [ServiceLocatorComponent] private WindowManager _windowManager;
    [SerializeField] private CrosshairUI _crosshairUI;

    private CrosshairUI _createdCrosshairUI;

    public ServiceLocator MyServiceLocator { get; set; }

    public void CustomStart()
    {
        // With no prefab assigned nothing is created, and every later call returns early because
        // the instance stays null.
        if (_crosshairUI == null)
            return;

       _createdCrosshairUI = _windowManager.CreateWindow(_crosshairUI).GetComponent<CrosshairUI>();
    }

    public void ToggleCrosshair(bool toogle)
    {
        if (_createdCrosshairUI == null)
            return;

        _createdCrosshairUI.ToggleCrosshair(toogle);
    }

    public void DisableArrows()
    {
        if(_createdCrosshairUI == null) 
            return;

        _createdCrosshairUI.DisableArrows();
    }

    public void ActiveCrosshairArrow(CrosshairArrowType arrowType)
    {
        if (_createdCrosshairUI == null)
            return;
        _createdCrosshairUI.ActiveToggleArrow(arrowType);
    }
}
