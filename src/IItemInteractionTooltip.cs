using System.Collections.Generic;

/// <summary>
/// What the tooltip of a looked-at item shows: its name, the action bound to each interaction and
/// an optional progress bar.
/// </summary>
public interface IItemInteractionTooltip
{
    string Name { get; }
    ClampedValue ProgressBar { get; }
    Dictionary<InteractionType, IActionTooltip> Actions { get; }
}
