// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity UI): the MonoBehaviour base of every UI component.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }
}
