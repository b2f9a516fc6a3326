using UnityEngine;

/// <summary>
/// Shows the pointer for windows and design modes and hides and locks it for play; design modes
/// swap its image while an element is being rotated.
/// </summary>
public class CursorManager : MonoBehaviour, IServiceLocatorComponent, IStartable
{
    [SerializeField] private Texture2D _defaultCursor;
    [SerializeField] private Texture2D _rotateCursor;
    [SerializeField] private Vector2 _hotspot;

    public ServiceLocator MyServiceLocator { get; set; }

    /// <summary>
    /// Play starts with the pointer hidden and locked to the centre of the screen.
    /// </summary>
    public void CustomStart()
    {
        DeactivateCursor();
    }

    public void ActivateCursor()
    {
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    /// <summary>
    /// Hiding the pointer also gives it back its default image.
    /// </summary>
    public void DeactivateCursor()
    {
        ResetToDefault();
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }

    public void ResetToDefault()
    {
        Cursor.SetCursor(_defaultCursor, _hotspot, CursorMode.Auto);
    }

    public void ChangeToRotateState()
    {
        Cursor.SetCursor(_rotateCursor, _hotspot, CursorMode.Auto);
    }
}
