/*
 * Makes an action available only when some watched interactable refuses interaction for a reason
 * that has a matching tooltip, and shows that tooltip. The watched interactables can come from the
 * caller, from the interaction item, or from a serialized list of other objects. Reasons that an
 * interactable lists in IgnoreReasons are dropped before the tooltip lookup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//Available action that can be used to take in other interactables as reference for action availability.
public class CanInteractAction : BaseAction
{
	[SerializeField] private EnumObjectList<FailureReason, ActionTooltip> _tooltips;
	[SerializeField] private bool _checkInteractionItem = true;
	[SerializeField] private bool _checkItemInHand = true;
	[SerializeField] private bool _checkOther;
	[SerializeField] private List<GameObject> _otherInteractables;
	[SerializeField] private ActionTooltip _available;

	public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
	{
		if (playerServiceLocator == null)
		{
			return false;
		}
		if (interactionItem == null)
		{
			return false;
		}
		if (caller == null)
		{
			return false;
		}
		// Fails when nothing is set to be checked, or when other objects are enabled but the list
		// is empty.
		if ((!_checkInteractionItem && !_checkItemInHand && !_checkOther) || (_checkOther && (_otherInteractables == null || _otherInteractables.Count <= 0)))
		{
			return false;
		}
		var interactables = new List<IInteractable>();
		// The caller's interactables are gathered under _checkInteractionItem, and the
		// interactionItem argument's interactables under _checkItemInHand.
		if (_checkInteractionItem && caller.TryGetAllServiceLocatorComponentsOfType<IInteractable>(out var interactionItemInteractables, true))
		{
			interactables.AddRange(interactionItemInteractables);
		}
		if (_checkItemInHand && interactionItem.TryGetAllServiceLocatorComponentsOfType<IInteractable>(out var itemInHandInteractables, true))
		{
			interactables.AddRange(itemInHandInteractables);
		}
		if (_checkOther && _otherInteractables != null && _otherInteractables.Count > 0)
		{
			foreach (var otherObject in _otherInteractables)
			{
				if (otherObject.TryGetComponent<IInteractable>(out var otherInteractable))
				{
					interactables.Add(otherInteractable);
				}
			}
		}
		if (interactables == null || interactables.Count <= 0)
		{
			return false;
		}
		var failureReasons = new HashSet<FailureReason>();
		foreach (var interactable in interactables)
		{
			if (interactionItem == null || caller == null || interactable.CanBeInteractedWith(out var failureReason, playerServiceLocator, interactionItem, caller))
			{
				continue;
			}

			if (interactable.IgnoreReasons == null || interactable.IgnoreReasons.Count <= 0)
			{
				// Reasons from all interactables are merged into one set, so a reason shared by
				// several interactables is counted once.
				failureReasons.UnionWith(failureReason);
			}
			else
			{
				failureReasons.UnionWith(failureReason.Except(interactable.IgnoreReasons));
			}
		}
		// If every interactable allows interaction, there is nothing to report and the action
		// stays hidden.
		if (failureReasons.Count == 0)
		{
			return false;
		}
		if (_tooltips == null || _tooltips.Count <= 0)
		{
			return false;
		}
		// The first reason in set enumeration order that has a tooltip wins. For example, with
		// reasons {A, B} and a tooltip only for B, Tooltip becomes B's tooltip and the result is
		// true.
		foreach (var failureReason in failureReasons)
		{
			if(_tooltips.TryGetValue(failureReason, out var tooltip))
			{
				Tooltip = tooltip;
				return true;
			}
		}
		Tooltip = _tooltip;
		return false;
	}

	public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
	{

	}

	/// <summary>
	/// Enabling other objects turns off both locator checks and starts an empty list, so Available
	/// returns false until objects are added.
	/// </summary>
	private void OnOtherChanged()
	{
		if (_checkOther)
		{
			_checkInteractionItem = false;
			_checkItemInHand = false;
			_otherInteractables = new List<GameObject>();
		}
		else
		{
			_otherInteractables = null;
		}
	}
}
