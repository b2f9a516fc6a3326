// Stand-in for UnityEngine.Gizmos (Unity engine): editor drawing is not rebuilt; it holds the colour the game sets.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
