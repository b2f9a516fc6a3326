using Rewired;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Lets a gamepad drive the visible pointer: while a joystick is the last used controller, the
/// look stick moves the pointer across the screen.
/// </summary>
public class GamepadCursorManager : MonoBehaviour, IServiceLocatorComponent, IUpdateable
{
    [SerializeField] private int _playerId;
    /// <summary>
    /// Pixels per second at full stick deflection.
    /// </summary>
    [SerializeField] private float _cursorSpeed = 800f;

    public ServiceLocator MyServiceLocator { get; set; }
    public bool Enabled => enabled;

    /// <summary>
    /// Runs on unscaled time, so the pointer moves in paused menus too.
    /// </summary>
    public void CustomUpdate()
    {
        if (!Cursor.visible)
            return;
        if (ReInput.controllers.GetLastActiveController()?.type != ControllerType.Joystick)
            return;

        Player player = ReInput.players.GetPlayer(_playerId);
        Vector2 stick = new Vector2(player.GetAxis(InputActionNames.LookHorizontal), player.GetAxis(InputActionNames.LookVertical));
        if (stick == Vector2.zero)
            return;

        Vector3 position = Input.mousePosition + (Vector3)(stick * (_cursorSpeed * Time.unscaledDeltaTime));
        Mouse.current.WarpCursorPosition(new Vector2(Mathf.Clamp(position.x, 0f, Screen.width), Mathf.Clamp(position.y, 0f, Screen.height)));
    }
}
