using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// A tab of a settings window. On Awake it initializes the settings under it, which load their
/// saved values.
/// </summary>
public class SettingsTab : MonoBehaviour
{
    private void Awake()
    {
        CallOnSettings(this, nameof(ISetting<int>.Initialize), this);
    }

    /// <summary>
    /// Calls an ISetting method on every setting under the root, inactive ones too; settings of
    /// any value type are reached.
    /// </summary>
    public static void CallOnSettings(Component root, string methodName, params object[] arguments)
    {
        foreach (MonoBehaviour component in root.GetComponentsInChildren<MonoBehaviour>(true))
        {
            foreach (Type setting in component.GetType().GetInterfaces()
                         .Where(type => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ISetting<>)))
            {
                setting.GetMethod(methodName)?.Invoke(component, arguments);
            }
        }
    }
}
