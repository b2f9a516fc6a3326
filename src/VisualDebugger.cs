using System;
using System.Reflection;
using ConsoleDebugging;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// A card of debug buttons. Subclasses add their buttons in CustomStart; without a debug manager
/// in the scene no button is made.
/// </summary>
public abstract class VisualDebugger : MonoBehaviour, IServiceLocatorComponent, IStartable
{
    [ServiceLocatorComponent] protected DebugManager _debugManager;

    /// <summary>
    /// Names the parent card for buttons that give none.
    /// </summary>
    [SerializeField] protected VisualDebugData _visualDebugData;

    public ServiceLocator MyServiceLocator { get; set; }

    public virtual void CustomStart()
    {
    }

    /// <summary>
    /// Adds a button that calls onClick with itself. It goes under parentCard/card; an empty
    /// parentCard takes the debug data's card and an empty card takes the owner's name.
    /// </summary>
    protected Button AddButton(Object owner, Action<Button> onClick, string parentCard = "", string card = "",
        string buttonText = "", Color? buttonColor = null, string textOnChildObject = "")
    {
        if (_debugManager == null || onClick == null)
            return null;

        if (string.IsNullOrEmpty(parentCard) && _visualDebugData != null)
            parentCard = _visualDebugData.parentCard;
        if (string.IsNullOrEmpty(card) && owner != null)
            card = owner.name;

        string cardPath = string.IsNullOrEmpty(parentCard) ? card : $"{parentCard}/{card}";
        Button button = _debugManager.CreateButton(cardPath, buttonText, buttonColor, textOnChildObject);
        button.onClick.AddListener(() => onClick(button));
        return button;
    }

    /// <summary>
    /// Adds a button named after the owner's method that calls it. A method taking one int gets an
    /// input field on the button, and each click passes the number typed there (1 at first).
    /// </summary>
    protected Button AddButtonForMethod(Object owner, string methodName)
    {
        if (owner == null)
            return null;

        MethodInfo method = owner.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (method == null)
        {
            Debug.LogWarning($"{owner.name} has no method {methodName}");
            return null;
        }

        ParameterInfo[] parameters = method.GetParameters();
        if (parameters.Length == 0)
            return AddButton(owner, _ => method.Invoke(owner, null), buttonText: methodName);

        if (parameters.Length != 1 || parameters[0].ParameterType != typeof(int))
        {
            Debug.LogWarning($"{owner.name}.{methodName} needs no parameters or a single int");
            return null;
        }

        TMP_InputField input = null;
        Button button = AddButton(owner, _ =>
        {
            int argument = int.TryParse(input.text, out int number) ? number : 1;
            method.Invoke(owner, new object[] { argument });
        }, buttonText: methodName);

        if (button == null)
            return null;

        input = button.gameObject.AddComponent<TMP_InputField>();
        input.text = "1";
        return button;
    }
}
