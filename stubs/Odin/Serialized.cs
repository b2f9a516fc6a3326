// Stand-in for Odin Serializer's SerializedMonoBehaviour and SerializedScriptableObject (Sirenix.OdinInspector): plain bases whose [OdinSerialize] fields the scene sets.
namespace Sirenix.OdinInspector
{
    public class SerializedMonoBehaviour : UnityEngine.MonoBehaviour { }

    public class SerializedScriptableObject : UnityEngine.ScriptableObject { }
}
