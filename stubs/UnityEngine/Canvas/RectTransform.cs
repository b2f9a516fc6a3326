// Stand-in for UnityEngine.RectTransform (Unity UI): the transform of a UI object, holding its size and anchors; its anchored position is its local x and y.
using System.Linq;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_SizeDelta;
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        // Anchors at (0,0) and (1,1) stretch the rect over its parent's.
        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        // Anchors are taken to sit at the parent's pivot, where the anchored position is the local position.
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        // Puts a RectTransform in place of the object's plain Transform (keeping its pose, parent and children), as adding one does in Unity.
        internal static RectTransform Replace(GameObject go)
        {
            if (go.transform is RectTransform existing) return existing;
            Transform old = go.transform;
            Transform parent = old.parent;
            int index = old.GetSiblingIndex();
            var rt = new RectTransform();
            rt.Attach(go);
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            go.ComponentList[0] = rt;
            if (parent != null)
            {
                parent.Children.Remove(old);
                rt.SetParent(parent, false);
                rt.SetSiblingIndex(index);
            }
            foreach (Transform child in old.Children.ToList()) child.SetParent(rt, false);
            old._destroyed = true;
            return rt;
        }
    }
}
