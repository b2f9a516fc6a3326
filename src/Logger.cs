/*
 * Writes entries to the Unity console as "[tag] message". The engine-type overloads and the
 * shorter overloads all end in the first Log method.
 */
using UnityEngine;

namespace ObbeRelLogger
{
    /// <summary>
    /// The scene's logger, found through the scene locator (ILogger.TryRegisterLogger). Writes
    /// each entry as "[tag] message" to the engine's log.
    /// </summary>
    public class Logger : MonoBehaviour, IServiceLocatorComponent
    {
        public ServiceLocator MyServiceLocator { get; set; }

        /// <summary>
        /// Only tag and message reach the output: Error goes to LogError, Warning to LogWarning,
        /// and every other kind to Debug.Log.
        /// </summary>
        public void Log(LogType logType, string tag, object context, string message, string details = "", string callingFunction = "")
        {
            string line = $"[{tag}] {message}";
            if (logType == LogType.Error)
                Debug.LogError(line);
            else if (logType == LogType.Warning)
                Debug.LogWarning(line);
            else
                Debug.Log(line);
        }

        /// <summary>
        /// Error and Exception become Error, Warning stays Warning, and Assert and Log become Log.
        /// </summary>
        public void Log(UnityEngine.LogType logType, string tag, object context, string message, string details = "", string callingFunction = "")
        {
            Log(logType == UnityEngine.LogType.Error || logType == UnityEngine.LogType.Exception ? LogType.Error
                : logType == UnityEngine.LogType.Warning ? LogType.Warning : LogType.Log, tag, context, message, details, callingFunction);
        }

        /// <summary>
        /// Uses the context's type name as the tag, so a ModalWindowManager context gives
        /// "[ModalWindowManager] msg".
        /// </summary>
        public void Log(UnityEngine.LogType logType, object context, string message) => Log(logType, context?.GetType().Name, context, message);

        public void Log(UnityEngine.LogType logType, string message) => Log(logType, "Log", null, message);
    }
}
