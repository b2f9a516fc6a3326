/*
 * Holds a labelled menu of AI command items keyed by a typed value. The base class lets callers
 * read keys as objects and check availability without knowing the key type, while the generic
 * subclass stores the typed dictionary and sorts it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Behaviours.AI
{
	[Serializable]
	public abstract class AICommandMenu : IHasTooltip
	{
		[SerializeField] private ActionTooltip _tooltip;
		public abstract Type GetKeyType();
		public abstract Dictionary<object, AICommandMenuItem> GetItems();
		public abstract void Sort();
		
		public IActionTooltip Tooltip
		{
			get => _tooltip; 
			set => _tooltip = value as ActionTooltip;
		}
		public bool IsAvailable()
		{
			// True when at least one item is available; an empty menu gives false.
			return GetItems().Any(pair => pair.Value.IsAvailable);
		}
		
	}

	public class AICommandMenu<T> : AICommandMenu
	{
		public Dictionary<T, AICommandMenuItem> Items { get; set; } = new Dictionary<T, AICommandMenuItem>();

		public override Type GetKeyType()
		{
			return typeof(T);
		}

		public override Dictionary<object, AICommandMenuItem> GetItems()
		{
			// Builds a new dictionary on each call, so changes to it do not reach Items.
			return Items.ToDictionary(pair => (object)pair.Key, pair => pair.Value);
		}

		public override void Sort()
		{
			if(Items == null || Items.Count <= 0) return;
			foreach(AICommandMenuItem item in Items.Values)
			{
				item.Sort();
			}
			// Items are sorted first, then the dictionary is rebuilt in action-name order; every
			// item needs a tooltip here.
			Items = Items.OrderBy(pair => pair.Value.Tooltip.ActionName)
				.ToDictionary(pair => pair.Key, pair => pair.Value);
		}
	}
}
