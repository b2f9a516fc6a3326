/*
 * Holds what an item's interaction tooltip shows: a name, a map from interaction type to action
 * tooltip, and a progress value, all set once through one of three constructors.
 */
using System.Collections.Generic;

public class ItemInteractionTooltip : IItemInteractionTooltip
{
    public string Name { get; private set; } = string.Empty;

    public ClampedValue ProgressBar { get; }

    public Dictionary<InteractionType, IActionTooltip> Actions { get; private set; } = null;

    /// <summary>
    /// Progress-only form: Name stays empty and Actions stays null, so readers must null-check
    /// Actions.
    /// </summary>
    public ItemInteractionTooltip(ClampedValue progressBar)
    {
        Actions = null;
        ProgressBar = progressBar;
    }

    /// <summary>
    /// ProgressBar is left null in this form.
    /// </summary>
    public ItemInteractionTooltip(string name, Dictionary<InteractionType, IActionTooltip> allActions)
    {
        Name = name;
        Actions = allActions;
        ProgressBar = null;
    }

    public ItemInteractionTooltip(string name, Dictionary<InteractionType, IActionTooltip> allActions, ClampedValue progressBar)
    {
        Name = name;
        Actions = allActions;
        ProgressBar = progressBar;
    }
}
