// Stand-in for UnityEngine.UI.LayoutRebuilder (Unity UI): the stand-in has no layout groups or fitters, so a rebuild leaves every rect as the game set it.
namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
