/*
 * Represents one AI command menu entry, which may carry an action to run or only a label over
 * nested sub-items. The generic subclass reports its key type and sorts its sub-items by action
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Behaviours;
using Behaviours.AI;
using UnityEngine;
namespace Behaviours.AI
{
	public class AICommandMenuItem : IHasTooltip
	{
		private ActionTooltip _tooltip;
		public IInteractableByAI InteractableByAI { get; set; }
		public IAIUsable AIUsable { get; set; }
		public IAIAction Action { get; set; }
		public ValueFormat ValueFormat { get; set; }
		public List<AICommandMenuItem> SubMenuItems { get; protected set; } = new List<AICommandMenuItem>();
		
		public virtual Type GetKeyType()
		{
			return null;
		}
		public bool NeedsValueToPass => Action is {NeedsValueToPass: true};

		public bool HasSubMenuItems => SubMenuItems.Count > 0;
		/// <summary>
		/// The action is checked first, so a label-only item with no action still counts as
		/// available when any descendant is, at any depth.
		/// </summary>
		public bool IsAvailable => Action is {IsAvailable: true} || SubMenuItems is {Count: > 0} && SubMenuItems.Any(subMenuItem => subMenuItem.IsAvailable);

		public IActionTooltip Tooltip
		{
			get => _tooltip; 
			set => _tooltip = value as ActionTooltip;
		}

		public AICommandMenuItem()
		{
			
		}
		protected AICommandMenuItem(IInteractableByAI interactableByAI)
		{
			InteractableByAI = interactableByAI;
		}

		/// <summary>
		/// Does nothing on the base class; only AICommandMenuItem&lt;T&gt; reorders its sub-items.
		/// </summary>
		public virtual void Sort()
		{
			return;
		}
	}

	[Serializable]
	public class AICommandMenuItem<T> : AICommandMenuItem
	{
		public override Type GetKeyType()
		{
			return typeof(T);
		}

		public override void Sort()
		{
			if (HasSubMenuItems == false) return;
			// Sorts one level only, replacing the list with a new one; nested sub-items keep their
			// order, and each sub-item needs a tooltip because its action name is read.
			SubMenuItems = SubMenuItems.OrderBy(subMenuItem => subMenuItem.Tooltip.ActionName).ToList();
		}
		
		public AICommandMenuItem() : base()
		{
			
		}
		public AICommandMenuItem(IInteractableByAI interactableByAI) : base(interactableByAI)
		{
			
		}
	}
}
