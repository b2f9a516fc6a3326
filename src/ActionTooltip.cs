using I2.Loc;
using UnityEngine;

/// <summary>
/// An action's localized name and priority, as an asset or made at runtime with SetupTooltip.
/// </summary>
[CreateAssetMenu(fileName = "Action Tooltip", menuName = "ScriptableObjects/Actions/Action Tooltip")]
public class ActionTooltip : ScriptableObject, IActionTooltip
{
    [SerializeField] private LocalizedString _actionName;
    [SerializeField] private int _priority;

    public LocalizedString LocalizedActionName => _actionName;
    /// <summary>
    /// The name in the current language.
    /// </summary>
    public string ActionName => _actionName;
    public int Priority => _priority;

    public void SetupTooltip(LocalizedString actionName)
    {
        _actionName = actionName;
    }

    public override string ToString()
    {
        return ActionName;
    }
}
