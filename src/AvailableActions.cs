using System.Collections.Generic;

/// <summary>
/// Contains a collection of available actions.
/// </summary>
public class AvailableActions
{
	/// <summary>
	/// A dictionary containing available interactions.
	/// </summary>
	public Dictionary<InteractionType, List<IAction>> Interactions { get; private set; } = new Dictionary<InteractionType, List<IAction>>();

	/// <summary>
	/// Pure constructor.
	/// </summary>
	public AvailableActions() 
	{
	}

	/// <summary>
	/// Default constructor.
	/// </summary>
	/// <param name="actions">A dictionary to set the <see cref="Interactions"/> dictionary to.</param>
	public AvailableActions(Dictionary<InteractionType, List<IAction>> actions)
	{
		// The dictionary is kept by reference, so changes through either side are shared.
		Interactions = actions;
	}

	/// <summary>
	/// Constructor that takes in a list of available actions.
	/// </summary>
	/// <param name="actions">A list contaning other AvailableActions objects.</param>
	public AvailableActions(List<AvailableActions> actions)
	{
		// A null list throws here.
		foreach (AvailableActions availableActions in actions)
		{
			Add(availableActions);
		}
	}

	/// <summary>
	/// Method that adds setter-values to the <see cref="Interactions"/> dictionary.
	/// </summary>
	/// <param name="actions"></param>
	private void Add(AvailableActions actions)
	{
		foreach (KeyValuePair<InteractionType, List<IAction>> kvp in actions.Interactions)
		{
			if (Interactions.ContainsKey(kvp.Key))
			{
				// Lists for the same type are concatenated and duplicates are kept. For example,
				// sources with 2 and 3 actions of one type give 5.
				Interactions[kvp.Key].AddRange(kvp.Value);
			}
			else
			{
				// The list is copied so that a later AddRange never changes the source's list.
				Interactions[kvp.Key] = new List<IAction>(kvp.Value);
			}
		}
	}
}
