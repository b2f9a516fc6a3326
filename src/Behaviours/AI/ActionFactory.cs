/*
 * Builds the trees of AICommandMenuItem entries used to command the AI robot, reading from the
 * controller and managers passed in at construction. Each Create method makes a labelled root
 * item, adds sub-items per location, machine, part or element, and attaches an action object. It
 * then sets the action's IsAvailable from the controller's unlocked functions and its maintenance
 * and docking state, together with any Machine or Unlockable component on the target. Labels made
 * here are new ScriptableObject tooltips.
 */
using System.Collections.Generic;
using System.Linq;
using Behaviours.BT;
using I2.Loc;
using JetBrains.Annotations;
using UnityEngine;
namespace Behaviours.AI
{
	public class ActionFactory
	{
		private AIController _aiController;
		private LocationsManager _locationsManager;
		private MachinesManager _machinesManager;
		private PlayerManager _playerManager;
		public ActionFactory(AIController aiController, LocationsManager locationsManager, MachinesManager machinesManager, PlayerManager playerManager)
		{
			// If any of the four dependencies is null, the error is logged and none is stored, so
			// all fields stay null; methods that check the controller then return null or false.
			if (aiController == null || locationsManager == null || machinesManager == null || playerManager == null)
			{
				Debug.LogError($"ActionFactory: One or more dependencies are null");
				return;
			}
			_aiController = aiController;
			_locationsManager = locationsManager;
			_machinesManager = machinesManager;
			_playerManager = playerManager;
		}
		/// <summary>
		/// Groups actions by CategoryTooltip. An action with no category becomes a top-level item
		/// in input order, while actions sharing a category go under one label-only item created
		/// when that category is first seen. Example: A (none), B and C (category X) give [A, X[B,
		/// C]]. Returns null if either argument is null.
		/// </summary>
		public List<AICommandMenuItem> CreateAIActionsFromActions(List<IAIAction> actions, ServiceLocator itemToInteractWith)
		{
			if (actions == null) return null;
			if (itemToInteractWith == null) return null;
			List<AICommandMenuItem> items = new List<AICommandMenuItem>();
			foreach (var action in actions)
			{
				if (action.CategoryTooltip == null)
				{
					AICommandMenuItem item = CreateAIActionFromAction(action, itemToInteractWith);
					if(item != null) items.Add(item);
				}
				else
				{
					// Categories are matched by tooltip object reference, not by text.
					AICommandMenuItem tooltipMenu = items.FirstOrDefault(menuItem => menuItem.Tooltip == action.CategoryTooltip);
					if (tooltipMenu == null)
					{
						tooltipMenu = new AICommandMenuItem { Tooltip = action.CategoryTooltip};
						items.Add(tooltipMenu);
					}
					AICommandMenuItem item = CreateAIActionFromAction(action, itemToInteractWith);
					if(item != null) tooltipMenu.SubMenuItems.Add(item);
				}
			}
			return items;
		}
		/// <summary>
		/// Wraps one action in a menu item and changes the action itself: it sets its interaction
		/// item and recomputes IsAvailable from unlocked functions and from the action's own check
		/// against the AI character, the item in its hand and the target.
		/// </summary>
		private AICommandMenuItem CreateAIActionFromAction(IAIAction action, ServiceLocator itemToInteractWith)
		{
			if (action == null) return null;
			ServiceLocator aiCharacter = _aiController?.AICharacter;
			ServiceLocator aiItemInHand = _aiController?.AIHand.ItemInHand;
			AICommandMenuItem menuItem = new AICommandMenuItem
			{
				Action = action,
				Tooltip = action.Tooltip as ActionTooltip,
			};
			if (menuItem.Action == null) return null;
			menuItem.Action.InteractionItem = itemToInteractWith;
			menuItem.Action.IsAvailable = AreFunctionsUnlocked(menuItem.Action.RequiredFunctions.ToHashSet());
			menuItem.Action.IsAvailable = menuItem.Action.IsAvailable && menuItem.Action.Available(aiCharacter, aiItemInHand, itemToInteractWith);
			// When an action also has a target item and a base action, the base action decides
			// instead. It receives the interaction item in the hand slot and the target as the
			// detected item, and the unlock check must still pass.
			if (menuItem.Action.IsAvailable && menuItem.Action.TargetItem != null && menuItem.Action.BaseAction != null)
			{
				menuItem.Action.IsAvailable = AreFunctionsUnlocked(menuItem.Action.RequiredFunctions.ToHashSet());
				menuItem.Action.IsAvailable = menuItem.Action.IsAvailable && menuItem.Action.BaseAction.Available(aiCharacter, itemToInteractWith, menuItem.Action.TargetItem);
			}
			return menuItem;
		}
		/// <summary>
		/// Uses the turn-off-maintenance label only when the robot is in temporary maintenance but
		/// neither docked nor in full maintenance; in that case the item is available even with no
		/// commands queued. Returns null without a controller.
		/// </summary>
		public AICommandMenuItem CreateClearAllCommandsMenu()
		{
			if (_aiController == null) return null;
			bool turningOffTempMaintenance = _aiController.IsInTemporaryMaintenanceMode && !_aiController.IsInDockingStation && !_aiController.IsInMaintenanceMode;
			LocalizedString tooltipText = turningOffTempMaintenance ? TranslationKeys.TooltipsTurnOffMaintenanceMode : TranslationKeys.TooltipsCancelAllCommands;
			AICommandMenuItem menuItem = new AICommandMenuItem();
			SetTooltip(menuItem, tooltipText);
			AIAction action = new AIClearAllCommandsAction(_aiController, turningOffTempMaintenance);
			SetTooltip(action, tooltipText);
			// Replaces the availability set by the action's constructor, which looked only at full
			// maintenance mode.
			action.IsAvailable = _aiController.HasCommands || turningOffTempMaintenance;
			menuItem.Action = action;
			return menuItem;
		}
		public AICommandMenuItem CreateSendToDockingStation()
		{
			if (_aiController == null) return null;
			AICommandMenuItem menuItem = new AICommandMenuItem();
			SetTooltip(menuItem, TranslationKeys.TooltipsSendRobotToDockingStation);
			AIAction action = new AISendToDockingStationAction(_aiController);
			SetTooltip(action, TranslationKeys.TooltipsSendRobotToDockingStation);
			action.RequiredFunctions = new List<AIFunctionType> { AIFunctionType.Movement };
			// The explicit checks add temporary maintenance, which AreFunctionsUnlocked does not
			// check; Movement must be unlocked.
			action.IsAvailable = !_aiController.IsInMaintenanceMode && 
			                     !_aiController.IsInTemporaryMaintenanceMode && 
			                     !_aiController.IsInDockingStation && 
                                 AreFunctionsUnlocked(action.RequiredFunctions.ToHashSet());
			menuItem.Action = action;
			return menuItem;
		}
		/// <summary>
		/// Makes a take-item-to menu with one sub-item per location that has drop points. A null
		/// item, or one without an IAIUsable component, returns an empty unlabelled item rather
		/// than null. The list is not sorted, so the locations manager's order is kept.
		/// </summary>
		public AICommandMenuItem CreateMoveTo(ServiceLocator itemToMove)
		{
			AICommandMenuItem<LocationSettings> menuItem = new AICommandMenuItem<LocationSettings>();
			if (itemToMove == null) return menuItem;
			if(!itemToMove.TryGetServiceLocatorComponent(out IAIUsable itemToMoveUsable)) return menuItem;
			
			SetTooltip(menuItem, TranslationKeys.TooltipsTakeItemTo);
			List<LocationSettings> allLocations = _locationsManager.GetAllLocationsWithDropPoints();
			foreach (LocationSettings location in allLocations)
			{
				AICommandMenuItem<LocationSettings> subMenuItem = new AICommandMenuItem<LocationSettings>();
				SetTooltip(subMenuItem, TranslationKeys.GetLocation(location.LocationInfo.LocationType));
				SetMoveItemToLocationAction(subMenuItem, location, itemToMove);
				menuItem.SubMenuItems.Add(subMenuItem);
			}
			return menuItem;
		}
		/// <summary>
		/// For the held item, lists targets per machine: the machine itself, then its parts that
		/// the AI can interact with. Machines with no targets are dropped. The root is labelled
		/// before the null checks, so even an early return carries a label.
		/// </summary>
		public AICommandMenuItem CreateUseItemOnItemCommandMenuNew(ServiceLocator interactionItem)
		{
			AICommandMenuItem<Machine> menuItem = new AICommandMenuItem<Machine>();
			SetTooltip(menuItem, TranslationKeys.TooltipsUseItemOn);
			if (interactionItem == null) return menuItem;
			if(!interactionItem.TryGetServiceLocatorComponent(out IAIUsable interactionItemUsable)) return menuItem;
			foreach (MachineData machine in _machinesManager.Machines)
			{
				AICommandMenuItem<Machine> machineMenu = new AICommandMenuItem<Machine>
				{
					AIUsable = interactionItemUsable,
					ValueFormat = ValueFormat.Weight,
				};
				SetTooltip(machineMenu, TranslationKeys.GetMachine(GetMachineName(machine)));
				// The machine gets its own entry only when it is usable by the AI and has item
				// data; the label uses that asset's name.
				if (machine.Machine.IsUsableByAI && machine.ItemDataContainer != null)
				{
					AICommandMenuItem<Machine> machineSubMenu = new AICommandMenuItem<Machine>
					{
						AIUsable = interactionItemUsable,
						ValueFormat = ValueFormat.Weight
					};
					SetTooltip(machineSubMenu, TranslationKeys.GetMachine(machine.ItemDataContainer.name));
					machineSubMenu.Action = CreateAIUseItemOnItemAction(machine.ServiceLocator, machineSubMenu.Tooltip, interactionItem);
					machineMenu.SubMenuItems.Add(machineSubMenu);
				}
				
				var availableMachineParts = machine.Parts.Where(part => part.IsInteractableByAI);
				foreach (MachinePart machinePart in availableMachineParts)
				{
					AICommandMenuItem<Machine> machinePartSubMenu = new AICommandMenuItem<Machine>
					{
						AIUsable = interactionItemUsable,
						ValueFormat = ValueFormat.Weight
					};
					SetTooltip(machinePartSubMenu, TranslationKeys.GetMachine(machinePart.ID));
					machinePartSubMenu.Action = CreateAIUseItemOnItemAction(machinePart.MyServiceLocator, machinePartSubMenu.Tooltip, interactionItem);
					machineMenu.SubMenuItems.Add(machinePartSubMenu);
				}
				int subItems = machineMenu.SubMenuItems.Count;
				if (subItems <= 0) continue; //Has no valid submenu items
				// A machine whose single entry targets the machine itself is added flat, without a
				// wrapper. Example: machine alone gives one flat item, while machine plus two
				// parts gives a submenu of three.
				if (subItems == 1 && machineMenu.SubMenuItems[0].Action.TargetItem == machine.ServiceLocator)
				{
					menuItem.SubMenuItems.Add(machineMenu.SubMenuItems[0]); //Machine itself is usable
				}
				else
				{
					menuItem.SubMenuItems.Add(machineMenu);
				}
			}
			// Reorders only the root's direct sub-items; machine submenus keep the order built
			// above.
			menuItem.Sort();
			return menuItem;
		}
		/// <summary>
		/// Like AreFunctionsUnlocked, but also requires an unlocked machine and does not reject a
		/// docked robot.
		/// </summary>
		private bool CanUseMachine(Machine machine, HashSet<AIFunctionType> requiredFunctions)
		{
			if(machine == null) return false;
			if(!machine.IsUnlocked) return false;
			if (_aiController == null) return false;
			if (_aiController.IsInMaintenanceMode) return false;
			return _aiController.AreFunctionsUnlocked(requiredFunctions.ToArray());
		}
		/// <summary>
		/// False without a controller, in maintenance mode or while docked; otherwise the
		/// controller checks the required functions.
		/// </summary>
		private bool AreFunctionsUnlocked(HashSet<AIFunctionType> requiredFunctions)
		{
			if (_aiController == null) return false;
			if (_aiController.IsInMaintenanceMode) return false;
			if (_aiController.IsInDockingStation) return false;
			return _aiController.AreFunctionsUnlocked(requiredFunctions.ToArray());
		}
		
		/// <summary>
		/// Per machine, collects parts and elements that implement IAIUsable and are controllable
		/// by the AI, each with a percentage-valued action. Machines with none are left out.
		/// </summary>
		public AICommandMenuItem CreateUseControllableItemsCommandMenuNew()
		{
			AICommandMenuItem menuItem = new AICommandMenuItem();
			SetTooltip(menuItem, TranslationKeys.TooltipsControlItem);
			foreach (MachineData machine in _machinesManager.Machines)
			{
				AICommandMenuItem machineMenu = new AICommandMenuItem();
				// As in the use-item-on menu, the placeholder name only keeps the label lookup from failing.
				SetTooltip(machineMenu, TranslationKeys.GetMachine(GetMachineName(machine)));
				foreach (MachinePart machinePart in machine.Parts)
				{
					IAIUsable aiUsable = machinePart as IAIUsable;
					if(aiUsable == null) continue;
					if (aiUsable.IsControllableByAI)
					{
						AICommandMenuItem machineSubMenu = new AICommandMenuItem
						{
							ValueFormat = ValueFormat.Percentage,
							AIUsable = aiUsable
						};
						SetTooltip(machineSubMenu, TranslationKeys.GetMachine(machinePart.ID));
						// The action gets its own new tooltip with the same text instead of
						// sharing the sub-item's tooltip object.
						machineSubMenu.Action = CreateAIUseControllableItemAction(machinePart.MyServiceLocator, CreateTooltip(TranslationKeys.GetMachine(machinePart.ID)));
						machineMenu.SubMenuItems.Add(machineSubMenu);
					}
				}
				foreach (MachineElement element in machine.Elements)
				{
					IAIUsable aiUsable = element as IAIUsable;
					if(aiUsable == null) continue;
					if (aiUsable.IsControllableByAI)
					{
						AICommandMenuItem machineSubMenu = new AICommandMenuItem
						{
							ValueFormat = ValueFormat.Percentage,
							AIUsable = aiUsable
						};
						SetTooltip(machineSubMenu, TranslationKeys.GetMachine(element.ID));
						machineSubMenu.Action = CreateAIUseControllableItemAction(element.MyServiceLocator, CreateTooltip(TranslationKeys.GetMachine(element.ID)));
						machineMenu.SubMenuItems.Add(machineSubMenu);
					}
				}
				if (machineMenu.SubMenuItems.Count <= 0) continue; 
				menuItem.SubMenuItems.Add(machineMenu);
			}
			menuItem.Sort();
			return menuItem;
		}
		/// <summary>
		/// A Machine component sets availability through CanUseMachine and returns early when that
		/// is false. After that, an Unlockable component alone decides the final value.
		/// </summary>
		private AIAction CreateAIUseControllableItemAction(ServiceLocator interactionItem, IActionTooltip tooltip)
		{
			if (interactionItem == null) return null;
			HashSet<AIFunctionType> requiredFunctions = new HashSet<AIFunctionType>
			{
				AIFunctionType.ItemInteraction,
                AIFunctionType.MachineInteraction,
				AIFunctionType.Movement
			};
			AIAction action = new AIUseControllableItemAction(interactionItem, _aiController)
			{
				Tooltip = tooltip,
				RequiredFunctions = requiredFunctions.ToList()
			};
			if(interactionItem.TryGetServiceLocatorComponent(out Machine machine))
			{
				action.IsAvailable = CanUseMachine(machine, requiredFunctions);
				if (action.IsAvailable == false) return action;
			}
			if(interactionItem.TryGetServiceLocatorComponent(out Unlockable unlockable))
			{
				action.IsAvailable = unlockable.IsUnlocked;
				return action.IsAvailable == false ? action : action;
			}
			return action;
		}
		/// <summary>
		/// Lists parts and elements usable by the AI per machine; maintenance elements among the
		/// parts are left out, and machines with no entries are dropped.
		/// </summary>
		public AICommandMenuItem CreateUseUsableItemsCommandMenuNew()
		{
			AICommandMenuItem menuItem = new AICommandMenuItem();
			SetTooltip(menuItem, TranslationKeys.TooltipsUseItem);
			foreach (MachineData machine in _machinesManager.Machines)
			{
				AICommandMenuItem machineMenu = new AICommandMenuItem();
				SetTooltip(machineMenu, TranslationKeys.GetMachine(GetMachineName(machine)));
				foreach (MachinePart machinePart in machine.Parts)
				{
					if (machinePart.IsUsableByAI)
					{
						AICommandMenuItem machineSubMenu = new AICommandMenuItem();
						SetTooltip(machineSubMenu, TranslationKeys.GetMachine(machinePart.ID));
						// The sub-item is already built and labelled, but it is attached only for
						// non-maintenance parts.
						if (!(machinePart is MaintenanceElement))
						{
							machineSubMenu.Action = CreateAIUseItemAction(machinePart.MyServiceLocator, CreateTooltip(TranslationKeys.GetMachine(machinePart.ID)));
							machineMenu.SubMenuItems.Add(machineSubMenu);
						}
					}
				}
				foreach (MachineElement element in machine.Elements)
				{
					if (element.IsUsableByAI)
					{
						AICommandMenuItem<IUsableByAI> machineSubMenu = new AICommandMenuItem<IUsableByAI>();
						SetTooltip(machineSubMenu, TranslationKeys.GetMachine(element.ID));
						machineSubMenu.Action = CreateAIUseItemAction(element.MyServiceLocator, CreateTooltip(TranslationKeys.GetMachine(element.ID)));
						machineMenu.SubMenuItems.Add(machineSubMenu);
					}
				}
				if (machineMenu.SubMenuItems.Count <= 0) continue; 
				menuItem.SubMenuItems.Add(machineMenu);
			}
			menuItem.Sort();
			return menuItem;
		}

		/// <summary>
		/// Only machines that have a maintenance element contribute. Each adds at most one flat
		/// entry straight under the root: its first damaged maintenance element among parts usable
		/// by the AI.
		/// </summary>
		public AICommandMenuItem CreateFactoryMaintenanceCommandMenu()
		{
			AICommandMenuItem menuItem = new AICommandMenuItem();
			SetTooltip(menuItem, TranslationKeys.TooltipsFactoryMaintenance);
			foreach (MachineData machine in _machinesManager.Machines)
			{
				bool hasMaintenancePart = machine.Parts.Any(part => part is MaintenanceElement);
				bool anyPartHasIssues = false;
				foreach (MachinePart machinePart in machine.Parts)
				{
					if (machinePart.IsUsableByAI)
					{
						AICommandMenuItem machineSubMenu = new AICommandMenuItem();
						SetTooltip(machineSubMenu, TranslationKeys.GetMachine(machinePart.ID));
						if (hasMaintenancePart)
						{
							MaintenanceElement maintenanceElement = machinePart as MaintenanceElement;
							if (maintenanceElement == null || anyPartHasIssues) continue; //only Tighten the Screws for Facility are supported
							if (maintenanceElement.IsDamaged == false) continue;
							// Puts the machine's localized name into the tighten-screws text under
							// the item key parameter.
							LocalizedString tighten = TranslationKeys.Translate(TranslationKeys.MachineTightenScrews,
								new TranslationParameter(TranslationKeys.ItemKey, TranslationKeys.GetMachine(GetMachineName(machine)))
							);
							SetTooltip(machineSubMenu, tighten);
							machineSubMenu.Action = CreateTightenScrewAction(maintenanceElement.MyServiceLocator, machineSubMenu.Tooltip);
							menuItem.SubMenuItems.Add(machineSubMenu);
							// Once this flag is set, the remaining parts of this machine are
							// skipped.
							anyPartHasIssues = true;
						}
					}
				}
			}
			menuItem.Sort();
			return menuItem;
		}
		/// <summary>
		/// Starts available with a target value of 0. A Machine component can make it unavailable
		/// and return early; otherwise an Unlockable component overrides availability with its
		/// unlock state.
		/// </summary>
		private AIAction CreateAIUseItemAction(ServiceLocator itemServiceLocator, IActionTooltip tooltip)
		{
			HashSet<AIFunctionType> requiredFunctions = new HashSet<AIFunctionType>
			{
                AIFunctionType.ItemInteraction,
                AIFunctionType.MachineInteraction,
                AIFunctionType.Movement
			};
			AIAction action = new AIUseUsableItemAction(itemServiceLocator, _aiController, 0f)
			{
				Tooltip = tooltip,
				RequiredFunctions = requiredFunctions.ToList(),
				IsAvailable = true
			};
			if (itemServiceLocator.TryGetServiceLocatorComponent(out Machine machine))
			{
				action.IsAvailable = CanUseMachine(machine, requiredFunctions);
				if (action.IsAvailable == false) return action;
			}
			if (itemServiceLocator.TryGetServiceLocatorComponent(out MachineElement value))
			{
				if (action is AIAction<float> usableItemAction)
				{
					// Chooses the element's starting target. A working machine gives the minimum;
					// otherwise BackToPosition gives the maximum; otherwise the end farther from
					// the current value is used. Example: range 0 to 10 at value 3 (at most 5)
					// gives 10, and at 7 gives 0.
					float defaultTarget = (machine != null && machine.IsWorking) ? 
						value.Value.MinValue :
						(value.BackToPosition ? value.Value.MaxValue :
							(value.Value.Value <= value.Value.MaxValue * 0.5 ? value.Value.MaxValue : value.Value.MinValue));
					usableItemAction.Value = defaultTarget;
				}
			}
			if (itemServiceLocator.TryGetServiceLocatorComponent(out Unlockable unlockable))
			{
				action.IsAvailable = unlockable.IsUnlocked;
				return action.IsAvailable == false ? action : action;
			}
			return action;
		}
		/// <summary>
		/// Follows the same availability rules as CreateAIUseItemAction, without a target value.
		/// </summary>
		private AIAction CreateTightenScrewAction(ServiceLocator itemServiceLocator, IActionTooltip tooltip)
		{
			HashSet<AIFunctionType> requiredFunctions = new HashSet<AIFunctionType>
			{
                AIFunctionType.ItemInteraction,
                AIFunctionType.MachineInteraction,
                AIFunctionType.Movement
			};
			AIAction action = new AITightenScrewsAction(itemServiceLocator, _aiController)
			{
				Tooltip = tooltip,
				RequiredFunctions = requiredFunctions.ToList(),
				IsAvailable = true
			};
			if (itemServiceLocator.TryGetServiceLocatorComponent(out Machine machine))
			{
				action.IsAvailable = CanUseMachine(machine, requiredFunctions);
				if (action.IsAvailable == false) return action;
			}
			if(itemServiceLocator.TryGetServiceLocatorComponent(out Unlockable unlockable))
			{
				action.IsAvailable = unlockable.IsUnlocked;
				return action.IsAvailable == false ? action : action;
			}
			return action;
		}
	
		/// <summary>
		/// A one-time-use ingredient is dropped after use and passes no value; other items require
		/// a value. Availability starts false, then the Machine and Unlockable checks each return
		/// early when false. Returns null for a null target.
		/// </summary>
		private AIAction CreateAIUseItemOnItemAction(ServiceLocator targetItem, IActionTooltip machineMenuTooltip, [CanBeNull]ServiceLocator interactionItem = null)
		{
			if (targetItem == null) return null;
			HashSet<AIFunctionType> requiredFunctions = new HashSet<AIFunctionType>
			{
                AIFunctionType.ItemInteraction,
                AIFunctionType.MachineInteraction,
                AIFunctionType.Movement
			};
			bool oneTimeUse = false;
			if (interactionItem != null && interactionItem.TryGetServiceLocatorComponent(out Ingredient ingredient))
			{
				oneTimeUse = ingredient.IsOneTimeUse;
			}
			AIUseItemOnItemAction action = new AIUseItemOnItemAction(targetItem, _aiController)
			{
				Tooltip = machineMenuTooltip,
				RequiredFunctions = requiredFunctions.ToList(),
				IsAvailable = false,
				InteractionItem = interactionItem,
				NeedsValueToPass = !oneTimeUse,
				DropItemAfterUse = oneTimeUse
			};
			if(targetItem.TryGetServiceLocatorComponent(out Machine machine))
			{
				action.IsAvailable = CanUseMachine(machine, requiredFunctions);
				if (action.IsAvailable == false) return action;
			}
			if(targetItem.TryGetServiceLocatorComponent(out Unlockable unlockable))
			{
				action.IsAvailable = unlockable.IsUnlocked;
				if (action.IsAvailable == false) return action;
			}
			// Reached only when the earlier checks passed or did not apply; this result replaces
			// theirs, and it depends only on whether any action links the two items.
			action.IsAvailable = ActionsUtility.HasAnyActionsWithObject(interactionItem, targetItem);
			return action;
		}
		
		/// <summary>
		/// Does nothing if any argument is null or the item lacks IAIUsable, leaving the sub-item
		/// labelled but without an action. Availability comes from the locations manager for that
		/// location type.
		/// </summary>
		private void SetMoveItemToLocationAction(AICommandMenuItem aiCommandMenuItem, LocationSettings location, ServiceLocator itemToMove)
		{
			if (aiCommandMenuItem == null) return;
			if (location == null) return;
			if (itemToMove == null) return;
			if(!itemToMove.TryGetServiceLocatorComponent(out IAIUsable useableActionsContainer)) return;
			LocationType targetLocationType = location.LocationInfo.LocationType;
			AITakeItemToLocationAction action = new AITakeItemToLocationAction(targetLocationType, _aiController);
			action.InteractionItem = itemToMove;
			ActionTooltip actionTooltip = CreateTooltip(TranslationKeys.GetLocation(targetLocationType));
			action.Tooltip = actionTooltip;
			action.RequiredFunctions = new List<AIFunctionType>
			{
                AIFunctionType.ItemInteraction,
                AIFunctionType.Movement
			};
			action.IsAvailable = _locationsManager != null && _locationsManager.IsLocationAvailableForAI(targetLocationType);
			aiCommandMenuItem.Action = action;
		}
		
		private void SetTooltip(IHasTooltip tooltip, LocalizedString tooltipText)
		{
			// The IHasTooltip setters in these classes keep a tooltip only if it is an
			// ActionTooltip.
			tooltip.Tooltip = CreateTooltip(tooltipText);
		}

		private static string GetMachineName(MachineData machine)
		{
			// Uses the item data container's asset name as the key for the machine's label.
			return machine.ItemDataContainer != null ? machine.ItemDataContainer.name : "Missing ItemDataContainer";
		}
		
		private ActionTooltip CreateTooltip(LocalizedString tooltipText)
		{
			// Each call creates a separate runtime instance, so no two menu items share a tooltip
			// made here.
			ActionTooltip actionTooltip = ScriptableObject.CreateInstance<ActionTooltip>();
			actionTooltip.SetupTooltip(tooltipText);
			return actionTooltip;
		}
	}
}
