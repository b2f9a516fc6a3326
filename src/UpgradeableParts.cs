/*
 * Gathers every RobotPart under this object, inactive ones included, and switches them by
 * AIFunctionType. Awake initializes each part and deactivates those flagged ShouldBeDeactivated,
 * so parts must be in the hierarchy before Awake runs. Activate and deactivate calls affect every
 * part that shares a function type, while TogglePart acts on the first match only. ToggleHologram
 * reports success only when all matching parts succeed.
 */
#region

using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#endregion

public class UpgradeableParts : MonoBehaviour, IServiceLocatorComponent
{
    private List<RobotPart> Parts { get; set; } = new List<RobotPart>();

    private void Awake()
    {
        Parts = gameObject.GetComponentsInChildren<RobotPart>(true).ToList();
        if (Parts is not {Count: > 0})
            return;

        foreach (var part in Parts)
        {
            part.Initialize();

            if (part.ShouldBeDeactivated)
                part.DeactivatePart();
        }
    }

    public bool ToggleHologram(AIFunctionType functionType, bool state)
    {
        var parts = Parts.Where(part => part.FunctionType == functionType).ToList();
        // Having no matching part counts as a failure.
        if (parts is not {Count: > 0})
            return false;

        var success = true;
        foreach (var robotPart in parts)
        {
            // A failure does not stop the loop, so every matching part is still toggled.
            if (robotPart.ToggleHologram(state))
                continue;

            success = false;
        }

        return success;
    }

    public void ActivatePart(AIFunctionType functionType)
    {
        var parts = Parts.Where(part => part.FunctionType == functionType).ToList();
        if (parts is not {Count: > 0})
            return;

        foreach (var robotPart in parts)
            robotPart.ActivatePart();
    }

    public void DeactivatePart(AIFunctionType functionType)
    {
        var parts = Parts.Where(part => part.FunctionType == functionType).ToList();
        if (parts is not {Count: > 0})
            return;

        foreach (var robotPart in parts)
            robotPart.DeactivatePart();
    }

    public void ActivateParts(params AIFunctionType[] functionTypes)
    {
        foreach (var functionType in functionTypes)
            ActivatePart(functionType);
    }

    public void DeactivateParts(params AIFunctionType[] functionTypes)
    {
        foreach (var functionType in functionTypes)
            DeactivatePart(functionType);
    }

    public void DeactivateAllParts(bool force = false)
    {
        // Parts is a list built by ToList in Awake, so this returns early only when that list is
        // empty.
        if (Parts is {Count: <= 0})
            return;

        foreach (var robotPart in Parts)
        {
            // The non-short-circuit | evaluates both sides but gives the same result as ||:
            // flagged parts are deactivated, or every part when force is true.
            if (!(robotPart.ShouldBeDeactivated | force))
                continue;
            robotPart.DeactivatePart();
        }
    }

    private void ActivateAllParts()
    {
        if (Parts is {Count: <= 0})
            return;


        foreach (var robotPart in Parts)
            robotPart.ActivatePart();
    }

    public void TogglePart(bool toggle, AIFunctionType functionType)
    {
        // Only the first part with this function type is toggled, unlike ActivatePart, which
        // covers all of them.
        var part = Parts.FirstOrDefault(part => part.FunctionType == functionType);
        if (part == null)
            return;

        part.Toggle(toggle);
    }

    public void ToggleParts(bool toggle, params AIFunctionType[] functionTypes)
    {
        foreach (var functionType in functionTypes)
            TogglePart(toggle, functionType);
    }

    public ServiceLocator MyServiceLocator { get; set; }
}
