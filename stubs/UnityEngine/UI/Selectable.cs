// Stand-in for UnityEngine.UI.Selectable (Unity UI): the base of buttons, toggles and sliders; holds whether it can be used.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }
}
