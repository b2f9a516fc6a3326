// Stand-in for UnityEngine.UIElements (Unity UI Toolkit): OrdersManager imports the namespace and calls nothing in it.
namespace UnityEngine.UIElements
{
    public class VisualElement { }
}
