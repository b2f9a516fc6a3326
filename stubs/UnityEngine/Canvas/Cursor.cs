// Stand-in for UnityEngine.Cursor (Unity engine): holds whether the pointer is shown and how it is locked.
namespace UnityEngine
{
    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }
}
