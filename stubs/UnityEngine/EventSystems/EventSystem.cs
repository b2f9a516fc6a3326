// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): the scene's current event system; the UI object under the pointer is set by the input player.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        // Stand-in only (not Unity API): the UI object the pointer is over, as the input device reports it.
        public GameObject pointerOverGameObject
        {
            get => _pointerOver;
            set
            {
                if (_pointerOver == value) return;
                var data = new PointerEventData(this) { pointerEnter = value };
                if (_pointerOver != null)
                    foreach (IPointerExitHandler handler in _pointerOver.GetComponentsInParent<IPointerExitHandler>()) handler.OnPointerExit(data);
                _pointerOver = value;
                if (value != null)
                    foreach (IPointerEnterHandler handler in value.GetComponentsInParent<IPointerEnterHandler>()) handler.OnPointerEnter(data);
            }
        }
        private GameObject _pointerOver;

        public bool IsPointerOverGameObject() => pointerOverGameObject != null && pointerOverGameObject.activeInHierarchy;

        protected virtual void OnEnable() { if (current == null) current = this; }
        protected virtual void OnDisable() { if (current == this) current = null; }
    }
}
