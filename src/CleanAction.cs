/*
 * Cleans the ICleanable found on the interaction item, either directly, through an AI controller,
 * or after a blocking clean-up window. Perform stores the player and item locators that Clean
 * reads and then clears, so Clean depends on a prior Perform.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Pathfinding;
using UnityEngine.SceneManagement;

/// <summary>
/// Action that can be used to execute logic that can clean certain types if interactable items, such as lumps.
/// </summary>
public class CleanAction : BaseAction
{
	[ServiceLocatorComponent(true, false)]
	private AIController _aIController;

	[ServiceLocatorComponent(true, false)]
	private CursorManager _cursorManager;

	[SerializeField] private bool _shouldGenerateWaste;
	[SerializeField] private bool _shouldShowUI;
	[SerializeField] private CleanUpUI _cleanUpUIPrefab;
	public UnityEvent OnCleaned;

	private BlockingWindowOpener<CleanUpUI> _windowOpener = new BlockingWindowOpener<CleanUpUI>();

	private ICleanable _cleanable;
	private ServiceLocator _playerServiceLocator;
	private ServiceLocator _itemInInteractionServiceLocator;

	public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
	{
		// The cleanable is looked up on the caller locator, and its own CheckIfCanBeCleaned
		// decides availability.
		if (!caller.TryGetServiceLocatorComponent<ICleanable>(out var cleanable, false, true))
		{
			return false;
		}
		else
		{
			return cleanable.CheckIfCanBeCleaned();
		}
	}

	public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
	{
		_itemInInteractionServiceLocator = itemInInteractionServiceLocator;
		_playerServiceLocator = playerServiceLocator;

		itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out _cleanable, true, true);

		if (_cleanable == null)
		{
			// Falls back to the locator itself when no ICleanable component is found on it.
			_cleanable = itemInInteractionServiceLocator as ICleanable;
		}

		// An AI-usable action with a controller hands the item to the AI and does not clean here.
		if (IsUsableByAI && _aIController != null)
		{
			_aIController.Actions.UseItem(_itemInInteractionServiceLocator);
			return;
		}
		else
		{
			if (!_shouldShowUI)
			{
				Clean();
				return;
			}
			OnLayoutSelectorUse();
		}
	}

	public void Clean()
	{
		if (_cleanable == null)
		{
			return;
		}

		// Waste is generated only when the flag is set and the player locator carries a RichAI
		// component.
		var isGeneratingWaste = _playerServiceLocator.TryGetComponent<RichAI>(out var _) && _shouldGenerateWaste;

		_cleanable?.Clean(isGeneratingWaste);

		_itemInInteractionServiceLocator = null;
		_playerServiceLocator = null;

		if (_shouldShowUI)
		{
			// In UI mode, cleaning releases the cursor and the player block that
			// OnLayoutSelectorUse set up.
			_cursorManager.DeactivateCursor();
			_windowOpener.UnblockPlayer();
		}

		OnCleaned?.Invoke();
	}

	private void OnLayoutSelectorUse()
	{
		if (!_shouldShowUI)
		{
			return;
		}

		if (_windowOpener == null)
		{
			return;
		}

		_windowOpener.OnOpenWindow(_cleanUpUIPrefab, out CleanUpUI cleanUpUI);

		if (cleanUpUI == null)
		{
			return;
		}

		// The window gets UnblockPlayer to call when it closes, and it also receives this action.
		cleanUpUI.InitializeWindow(_windowOpener.UnblockPlayer);
		cleanUpUI.InitializeAction(this);
		_cursorManager.ActivateCursor();
	}
}
