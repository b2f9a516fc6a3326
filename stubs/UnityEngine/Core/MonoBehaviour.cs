// Stand-in for UnityEngine.MonoBehaviour (Unity engine): lifecycle messages, coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _started, _enabledCalled;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)EngineLoop.Call(this, methodName));
        public void StopCoroutine(Coroutine routine) => EngineLoop.StopCoroutine(this, routine, null);
        public void StopCoroutine(IEnumerator routine) => EngineLoop.StopCoroutine(this, null, routine);
        public void StopAllCoroutines() => EngineLoop.StopAllCoroutines(this);

        public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => EngineLoop.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => EngineLoop.CancelInvoke(this, methodName);
        public bool IsInvoking(string methodName) => EngineLoop.IsInvoking(this, methodName);
        public bool IsInvoking() => EngineLoop.IsInvoking(this, null);

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(System.Type type)
        {
            var so = (ScriptableObject)System.Activator.CreateInstance(type, true);
            so.name = "";
            SerializedFields.FillDefaults(so);
            EngineLoop.Call(so, "Awake");
            EngineLoop.Call(so, "OnEnable");
            return so;
        }
    }
}
