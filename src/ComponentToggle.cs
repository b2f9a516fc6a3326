using UnityEngine;

public class ComponentToggle : MonoBehaviour
{
    public Behaviour component;   // The component (VFX, light, etc.) to toggle
    public float toggleInterval = 3.0f;  // Time interval between toggles
    private bool isComponentActive = true;

    /// <summary>
    /// The first toggle after one interval sets enabled to true, and the second sets it to false.
    /// InvokeRepeating looks up ToggleComponent by name, so a rename breaks it.
    /// </summary>
    void Start()
    {
        if (component == null)
        {
            Debug.LogError("Component to toggle is not assigned!");
            // Disabling the script returns before the repeating toggle is scheduled.
            enabled = false;
            return;
        }

        // Start the repeating toggle process
        InvokeRepeating("ToggleComponent", toggleInterval, toggleInterval);
    }

    void ToggleComponent()
    {
        component.enabled = isComponentActive;  // Enable or disable the component
        isComponentActive = !isComponentActive; // Alternate the state
    }
}
