// Stand-in for UnityEngine.Cursor (Unity engine): holds whether the pointer is shown and how it is locked.
namespace UnityEngine
{
    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        public static Texture2D texture { get; private set; }
        public static void SetCursor(Texture2D cursorTexture, Vector2 hotspot, CursorMode cursorMode) => texture = cursorTexture;
    }
}
