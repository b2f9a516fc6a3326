// Stand-in for UnityEngine.InputSystem.Mouse (Unity Input System): warping the cursor moves the pointer position that Input reports.
namespace UnityEngine.InputSystem
{
    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();
        public void WarpCursorPosition(Vector2 position) => Input.mousePosition = position;
    }
}
