/*
 * Builds the automation editor's action panel, prefilled from the edited automation's stored
 * config: an action-type dropdown, two parameter dropdowns and an amount slider. Initialize fills
 * the action dropdown and calls OnActionChange. OnActionChange resets the Selected properties,
 * clears both parameter dropdowns and their listeners, then fills them for the chosen action. Each
 * filler pairs every option with its value in OptionDataObject lists, adds listeners that capture
 * those lists, restores saved parameters and runs the change handlers once, so the Selected
 * properties match the screen. Other code reads the result through the Selected properties and
 * SelectedValue.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AutomationActionSelector : MonoBehaviour
{
    /// <summary>
    /// Hidden by default; only OnItemChange, when called from the UseItemOnItem setup with an item
    /// whose container has a positive maximum amount, shows it again.
    /// </summary>
    [SerializeField] private Slider _ammountSlider;
    [SerializeField] private TMP_Dropdown _actionsDropdown;
    [SerializeField] private TMP_Dropdown _actionValue1Dropdown;
    [SerializeField] private TMP_Dropdown _actionValue2Dropdown;
    [SerializeField] private ItemDataDatabase _itemDataDatabase;

    /// <summary>
    /// Its order matches the action dropdown's option order, so list index i is dropdown value i;
    /// lookups compare OptionData by reference.
    /// </summary>
    private List<OptionDataObject<AutomationActionType>> _actionsTypeDataObjects= new();
    private AutomationEditor _automationEditor;
    public AutomationActionType SelectedActionType { get; private set; }
    public IServiceLocatorComponent SelectedMachineServiceLocator { get; private set; }
    public LocationType SelectedLocationType { get; private set; }

    public ItemType SelectedItemType { get; private set; }

    public float SelectedValue()
    {
        // Read live from the slider, so this is 0 after an item change unless a stored ValueToPass
        // parameter was loaded back onto it.
        return _ammountSlider.value;
    }

    // when this is initializad, load the current action and its parameters on the GUI, through the serviceLocator
    public void Initialize(AutomationEditor automationEditor)
    {
        // Kept for later reads of the edited config, LocationsManager and Machines by the
        // parameter fillers.
        _automationEditor = automationEditor;

        // initialize the action type dropdown ....
        _actionsDropdown.ClearOptions();
        // Cleared alongside the options so repeated calls don't leave stale pairs whose index no
        // longer matches the dropdown.
        _actionsTypeDataObjects.Clear();

        List<TMP_Dropdown.OptionData> dropdownDatas = new List<TMP_Dropdown.OptionData>();
        
        // loop at all action types
        foreach (AutomationActionType type in System.Enum.GetValues(typeof(AutomationActionType)))
        {
            // ignore the none type
            if (type == AutomationActionType.None)
            {
                // Skipping None keeps indexes aligned: for actions {None, A, B}, A becomes option
                // 0 and pair 0.
                continue;
            }
            // The same OptionData instance goes into both the pair and the dropdown, which the
            // reference comparisons in the change handlers rely on.
            TMP_Dropdown.OptionData dropdownDataCreated = new()
            {
                text = (string)TranslationKeys.GetTranslation(
                        TranslationKeys.AutomationPrefix, 
                        type.ToString())
            };
            OptionDataObject<AutomationActionType> createdItem = new OptionDataObject<AutomationActionType>(type, dropdownDataCreated);
            _actionsTypeDataObjects.Add(createdItem);
            dropdownDatas.Add(dropdownDataCreated);
        }
        _actionsDropdown.AddOptions(dropdownDatas);

        //... and select the correct one
        if (_automationEditor.EditedAutomation.AutomationConfig.ActionType != AutomationActionType.None)
        {
            // There is no break, so if several entries matched, the last one would be selected.
            for (int i = 0; i < _actionsTypeDataObjects.Count; i++)
            {
                if (_actionsTypeDataObjects[i].OptionObject == _automationEditor.EditedAutomation.AutomationConfig.ActionType)
                {
                    _actionsDropdown.value = i;
                }
            }
        }

        // during the initialization, execute the action change
        OnActionChange();
    }

    // used to initialize the options for the parameters
    public void OnActionChange()
    {
        int index = _actionsDropdown.value;
        // Finds the pair whose OptionData is the very object currently shown, not merely one with
        // equal text.
        AutomationActionType type = _actionsTypeDataObjects
            .FirstOrDefault(item => item.OptionData == _actionsDropdown.options[index]).OptionObject;
        // Hidden before any branch so a slider from a previous item selection never stays visible.
        _ammountSlider.gameObject.SetActive(false);

        if (type == AutomationActionType.None)
        {
            Debug.Log("action Type is none");
            return;
        }

        // Reset so values from the previous action don't leak; switching from UseItemOnItem to
        // TakeItemToLocation clears the chosen machine.
        SelectedItemType = ItemType.None;
        SelectedLocationType = LocationType.None;
        SelectedMachineServiceLocator = null;
        SelectedActionType = type;

        _actionValue1Dropdown.ClearOptions();
        // Each filler adds a new lambda over fresh local lists, so old listeners must go or they
        // would fire with stale lists.
        _actionValue1Dropdown.onValueChanged.RemoveAllListeners();
        _actionValue2Dropdown.ClearOptions();
        _actionValue2Dropdown.onValueChanged.RemoveAllListeners();

        // UseMachine and any other type leave both parameter dropdowns empty.
        switch (SelectedActionType)
        {
            case AutomationActionType.TakeItemToLocation:
                TakeItemToLocation();
                break;
            case AutomationActionType.UseItemOnItem:
                UseItemOnItem();
                break;
            case AutomationActionType.UseMachine:
                UseMachine();
                break;
            default:
                break;
        }
    }

    private void UseMachine()
    {
    }

    /// <summary>
    /// The first dropdown lists item types, the second lists locations that have drop points; the
    /// selections end in SelectedItemType and SelectedLocationType.
    /// </summary>
    private void TakeItemToLocation()
    {
        List<OptionDataObject<ItemType>> itemTypeDataObjects = new();
        List<OptionDataObject<LocationType>> locationTypeDataObjects = new();
        List<TMP_Dropdown.OptionData> dropdownDatas = new();
        
        // loop at all item types
        foreach (ItemType itemType in System.Enum.GetValues(typeof(ItemType)))
        {
            // ignore the none and empty hand type
            switch (itemType)
            {
                case ItemType.None:
                case ItemType.EmptyHand:
                    break;
                default:
                    // Only types other than None and EmptyHand get an option, keeping list index
                    // equal to dropdown index.
                    TMP_Dropdown.OptionData dropdownDataCreated = new()
                    {
                        text = (string)TranslationKeys.GetTranslation(
                            TranslationKeys.ItemsPrefix,
                            itemType.ToString())
                    };
                    OptionDataObject<ItemType> createdItem = new OptionDataObject<ItemType>(itemType, dropdownDataCreated);
                    itemTypeDataObjects.Add(createdItem);
                    dropdownDatas.Add(dropdownDataCreated);
                    break;
            }
        }
        _actionValue1Dropdown.AddOptions(dropdownDatas);


        // loop at all locations
        dropdownDatas = new();
        // Each option shows the location's name but stores its LocationType; locations of type
        // None are left out.
        foreach (LocationSettings location in _automationEditor.LocationsManager.GetAllLocationsWithDropPoints())
        {
            // ignore the none type
            if (location.LocationInfo.LocationType == LocationType.None)
            {
                continue;
            }
            TMP_Dropdown.OptionData dropdownDataCreated = new()
            {
                text = (string)location.LocationInfo.LocationName
            };
            OptionDataObject<LocationType> createdItem = new OptionDataObject<LocationType>(location.LocationInfo.LocationType, dropdownDataCreated);
            locationTypeDataObjects.Add(createdItem);
            dropdownDatas.Add(dropdownDataCreated);
        }
        _actionValue2Dropdown.AddOptions(dropdownDatas);

        // add a function to the dropdown opened
        _actionValue1Dropdown.onValueChanged.AddListener((int a) => { OnItemChange(_actionValue1Dropdown, itemTypeDataObjects); });
        // The lambdas ignore the passed index and read dropdown.value again inside the handlers.
        _actionValue2Dropdown.onValueChanged.AddListener((int a) => { OnLocationChange(_actionValue2Dropdown, locationTypeDataObjects); });

        // try get the item parameter currently used, and load it on the dropbown 
        if (AutomationManager.TryGetParameterOfType(_automationEditor.EditedAutomation.AutomationConfig.Parameters, ParameterType.ItemType, out Parameter<ItemType> itemTypeParameter))
        {
            // Restores the saved item; if it isn't among the options, the dropdown stays on its
            // current value.
            for (int i = 0; i < itemTypeDataObjects.Count; i++)
            {
                if (itemTypeDataObjects[i].OptionObject == itemTypeParameter.Value)
                {
                    _actionValue1Dropdown.value = i;
                }
            }
        }

        // try get the location parameter currently used, and load it on the dropbown 
        if (AutomationManager.TryGetParameterOfType(_automationEditor.EditedAutomation.AutomationConfig.Parameters, ParameterType.LocationType, out Parameter<LocationType> locationTypeParameter))
        {
            for (int i = 0; i < locationTypeDataObjects.Count; i++)
            {
                if (locationTypeDataObjects[i].OptionObject == locationTypeParameter.Value)
                {
                    _actionValue2Dropdown.value = i;
                }
            }
        }
        // When nothing is stored, or the stored choice is already the current index, the value
        // doesn't change and no listener runs, so these calls set the Selected properties
        // directly.
        OnItemChange(_actionValue1Dropdown, itemTypeDataObjects);
        OnLocationChange(_actionValue2Dropdown, locationTypeDataObjects);
    }

    /// <summary>
    /// Like TakeItemToLocation, but Decoration items are also excluded, and the second dropdown
    /// lists machines or their parts.
    /// </summary>
    private void UseItemOnItem()
    {
        List<OptionDataObject<ItemType>> itemTypeDataObjects = new();
        List<OptionDataObject<IServiceLocatorComponent>> serviceLocatorDataObjects = new();
        List<TMP_Dropdown.OptionData> dropdownDatas = new();
        
        // loop at all item types
        foreach (ItemType itemType in System.Enum.GetValues(typeof(ItemType)))
        {
            // ignore the none, empty hand and decoration type
            switch (itemType)
            {
                case ItemType.None:
                case ItemType.EmptyHand:
                case ItemType.Decoration:
                    break;
                default:
                    TMP_Dropdown.OptionData dropdownDataCreated = new()
                    {
                        text = (string)TranslationKeys.GetTranslation(
                            TranslationKeys.ItemsPrefix,
                            itemType.ToString())
                    };
                    OptionDataObject<ItemType> createdItem = new OptionDataObject<ItemType>(itemType, dropdownDataCreated);
                    itemTypeDataObjects.Add(createdItem);
                    dropdownDatas.Add(dropdownDataCreated);
                    break;
            }
        }
        _actionValue1Dropdown.AddOptions(dropdownDatas);

        // loop at all machines
        dropdownDatas = new();
        // Null entries are skipped, and an entry whose Machine isn't a Machine adds no option.
        foreach (MachineData machineData in _automationEditor.Machines)
        {
            if (machineData == null)
            {
                continue;
            }
            // Used only when the machine has no parts.
            TMP_Dropdown.OptionData dropdownDataCreated = new();

            if (machineData.Machine is Machine machine)
            {
                // if there is more than aur part, add the serviceLocator of each part
                if (machineData.Parts.Count > 0)
                {
                    // Each part gets its own option "MachineName: PartName" that stores the part
                    // itself, so a machine with 3 parts yields 3 options and no option for the
                    // machine.
                    foreach (MachinePart machinePart in machineData.Parts)
                    {
                        TMP_Dropdown.OptionData dropdownPartDataCreated = new()
                        {
                            text = machine.Name + ": " + machinePart.Name
                        };
                        OptionDataObject<IServiceLocatorComponent> createdPartItem = new OptionDataObject<IServiceLocatorComponent>(machinePart, dropdownPartDataCreated);
                        serviceLocatorDataObjects.Add(createdPartItem);
                        dropdownDatas.Add(dropdownPartDataCreated);
                    }
                }
                else // if there are no parts, add the serviceLocator of the machine
                {
                    dropdownDataCreated.text = machine.Name;
                    OptionDataObject<IServiceLocatorComponent> createdItem = new OptionDataObject<IServiceLocatorComponent>(machineData.Machine, dropdownDataCreated);
                    serviceLocatorDataObjects.Add(createdItem);
                    dropdownDatas.Add(dropdownDataCreated);
                }
            }
        }
        _actionValue2Dropdown.AddOptions(dropdownDatas);

        // add a function to the dropdown opened
        _actionValue1Dropdown.onValueChanged.AddListener((int a) => { OnItemChange(_actionValue1Dropdown, itemTypeDataObjects, true); });
        // The item listener passes true here so the amount slider may appear.
        _actionValue2Dropdown.onValueChanged.AddListener((int a) => { OnMachineChange(_actionValue2Dropdown, serviceLocatorDataObjects); });

        // try get the item parameter currently used, and load it on the dropbown 
        if (AutomationManager.TryGetParameterOfType(_automationEditor.EditedAutomation.AutomationConfig.Parameters, ParameterType.ItemType, out Parameter<ItemType> itemTypeParameter))
        {
            for (int i = 0; i < itemTypeDataObjects.Count; i++)
            {
                if (itemTypeDataObjects[i].OptionObject == itemTypeParameter.Value)
                {
                    _actionValue1Dropdown.value = i;
                }
            }
        }

        // try get the machine parameter currently used, and load it on the dropbown 
        if (AutomationManager.TryGetParameterOfType(_automationEditor.EditedAutomation.AutomationConfig.Parameters, ParameterType.ItemServiceLocator, out Parameter<ServiceLocator> serviceLocatorParameter))
        {
            for (int i = 0; i < serviceLocatorDataObjects.Count; i++)
            {
                // Matches by the component's ServiceLocator, so a saved part locator selects that
                // part's option.
                if (serviceLocatorDataObjects[i].OptionObject.MyServiceLocator == serviceLocatorParameter.Value)
                {
                    _actionValue2Dropdown.value = i;
                }
            }
        }
        OnItemChange(_actionValue1Dropdown, itemTypeDataObjects, true);
        OnMachineChange(_actionValue2Dropdown, serviceLocatorDataObjects);
    }

    /// <summary>
    /// Hides the slider, resolves the chosen pair, sets SelectedItemType and resets the slider to
    /// 0. The slider is shown only when canShowSlider is set and the item's prefab has an
    /// IngredientContainer with Amount.Max above 0; its maximum then becomes that Max, and a stored
    /// ValueToPass is loaded. Example: Max 5 and stored 3 give a 0 to 5 slider at 3.
    /// </summary>
    public void OnItemChange(TMP_Dropdown dropdown, List<OptionDataObject<ItemType>> optionDataObjects, bool canShowSlider = false)
    {
        _ammountSlider.gameObject.SetActive(false);
        int index = dropdown.value;
        OptionDataObject<ItemType> dataObject = optionDataObjects
            .FirstOrDefault(item => item.OptionData == dropdown.options[index]);

        // Null when the shown option belongs to no pair in this list; SelectedItemType then keeps
        // its previous value.
        if (dataObject == null)
        {
            Debug.Log("Item Type is null");
            return;
        }

        SelectedItemType = dataObject.OptionObject;

        // reset the slider
        _ammountSlider.value = 0;

        // if we cannot show the slider, we stop
        if (!canShowSlider)
        {
            return;
        }

        // get the item data
        ItemData selectedItemData = _itemDataDatabase.EntryList.FirstOrDefault(item => item.Type == SelectedItemType);

        // if there is no item data, we stop
        if (selectedItemData == null)
        {
            // An item type without a database entry keeps the slider hidden.
            return;
        }

        // try get the ingredient container of the item
        if (!selectedItemData.Prefab.TryGetComponent(out IngredientContainer itemContainer))
        {
            return;
        }

        // if the item has no amount, we stop
        if (itemContainer.Amount.Max <= 0)
        {
            return;
        }
        _ammountSlider.gameObject.SetActive(true);

        // allow the slider to have a max value of the max amount
        _ammountSlider.maxValue = itemContainer.Amount.Max;

        // try get the ammount parameter currently used, and load it on the slider 
        if (AutomationManager.TryGetParameterOfType(_automationEditor.EditedAutomation.AutomationConfig.Parameters, ParameterType.ValueToPass, out Parameter<float> ammountParameter))
        {
            // Unity's Slider clamps to its range, so a stored 8 with Max 5 shows 5.
            _ammountSlider.value = ammountParameter.Value;
        }
    }

    /// <summary>
    /// Same reference lookup as OnItemChange; on a match, stores the location's type in
    /// SelectedLocationType.
    /// </summary>
    public void OnLocationChange(TMP_Dropdown dropdown, List<OptionDataObject<LocationType>> optionDataObjects)
    {
        int index = dropdown.value;
        OptionDataObject<LocationType> dataObject = optionDataObjects
            .FirstOrDefault(item => item.OptionData == dropdown.options[index]);

        if (dataObject == null)
        {
            Debug.Log("machine ServiceLocator is null");
            return;
        }
        SelectedLocationType = dataObject.OptionObject;
    }

    /// <summary>
    /// Stores either a machine part or a whole machine as the selected component, depending on
    /// which option was built.
    /// </summary>
    public void OnMachineChange(TMP_Dropdown dropdown, List<OptionDataObject<IServiceLocatorComponent>> optionDataObjects)
    {
        int index = dropdown.value;
        OptionDataObject<IServiceLocatorComponent> dataObject = optionDataObjects
            .FirstOrDefault(item => item.OptionData == dropdown.options[index]);

        if (dataObject == null)
        {
            Debug.Log("machine ServiceLocator is null");
            return;
        }
        SelectedMachineServiceLocator = dataObject.OptionObject;
    }
}
