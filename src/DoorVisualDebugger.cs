/*
 * Runs the base debugger setup, stops when no debug manager exists, then searches the service
 * locator recursively for a DoorInfo component.
 */
using UnityEngine;

public class DoorVisualDebugger : VisualDebugger
{
    public override void CustomStart()
    {
        base.CustomStart();

        if (_debugManager == null)
            return;

        if (MyServiceLocator.TryGetServiceLocatorComponent(out DoorInfo door, callInitInterfaces: false, searchRecursively: true))
        {            
        }
    }
}
