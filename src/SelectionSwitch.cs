/*
 * Drives one arrow-operated selector in a customization panel and shows a localized label for the
 * chosen entry of _listOfChoice. The list comes from the customization manager according to
 * _switchType. Each loader fills it and calls SetFirstElement, which clamps the index, shows the
 * value, reports it to the manager and sets the arrows. Arrow presses move the index, report the
 * change, reload the list and notify the selection panel with the enum value declared after this
 * switch's type. A null or empty list hides the whole switch object.
 */
using System;
using System.Linq;
using I2.Loc;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class SelectionSwitch : MonoBehaviour, IServiceLocatorComponent
{
    #region Internal references
    [ServiceLocatorComponent]
    private CustomizationManager _customizationManager;
    #endregion

    #region UI references
    [SerializeField]
    SelectionPanel _selectionPanel;
    [SerializeField]
    TextMeshProUGUI _text;
    [SerializeField]
    SwitchType _switchType;
    [SerializeField]
    List<string> _listOfChoice;
    /// <summary>
    /// Index into _listOfChoice. The arrows and SetFirstElement keep it between 0 and Count-1
    /// whenever the list has entries.
    /// </summary>
    [SerializeField]
    int _currentVariantIndex;
    [SerializeField]
    GameObject _arrowLeft;
    [SerializeField]
    GameObject _arrowRight;
    [SerializeField]
    GameObject _image;
    #endregion

    public ServiceLocator MyServiceLocator { get; set; }

    public SwitchType SwitchType
    {
        get { return _switchType; }
    }

    public void SetValueOnView(string name)
    {
        // A null or empty name shows the not-available text and deactivates the GameObject. The
        // next non-empty value activates it again.
        if (name == null || name == "")
        {
            _text.text = TranslationKeys.NotAvailable;
            HideUIElements();
            return;
        }

        ShowUIElements();

        if (_switchType == SwitchType.Room)
        {
            // Room names get the locations prefix, and every other type gets the customization
            // prefix. The prefixed key goes through LocalizedString before being shown.
            LocalizedString tempResult = TranslationKeys.LocationsPrefix + name;
            _text.text = tempResult;
            return;
        }

        LocalizedString temp = TranslationKeys.CustomizationPrefix + name;
        _text.text = temp;
    }

    public void PressRightArrow()
    {
        if (_listOfChoice == null || _listOfChoice.Count == 0)
        {
            SetValueOnView(null);
            return;
        }

        // At the last entry the press does nothing: the index is unchanged and nothing is
        // reported.
        if (_currentVariantIndex < _listOfChoice.Count - 1)
        {
            _currentVariantIndex++;
            RefreshInfo();
            // _switchType + 1 is the enum value declared right after this switch's type, passed so
            // the panel knows which selector follows.
            _selectionPanel.SelectionSwitchChangesNotifier(_switchType + 1);
        }
    }

    public void PressLeftArrow()
    {
        if (_listOfChoice == null || _listOfChoice.Count == 0)
        {
            SetValueOnView(null);
            return;
        }
        
        // At index 0 the press is ignored, which mirrors the right-arrow bound.
        if (_currentVariantIndex > 0)
        {
            _currentVariantIndex--;
            RefreshInfo();
            _selectionPanel.SelectionSwitchChangesNotifier(_switchType + 1);
        }
    }
    
    private void SetFirstElement()
    {
        if (_listOfChoice == null || _listOfChoice.Count == 0)
        {
            SetValueOnView(null);
            return;
        }

        // A list that shrank since the last selection would leave the index past the end.
        // This moves it back so it points at the new last entry.
        if (_currentVariantIndex >= _listOfChoice.Count)
        {
            _currentVariantIndex = _listOfChoice.Count - 1;
        }
        
        SetValueOnView(_listOfChoice[_currentVariantIndex]);
        _customizationManager.UpdateSelectionSwitchInfo(_switchType, _listOfChoice[_currentVariantIndex] );
        _customizationManager.RefreshInfo();
        HideShowArrow();
    }

    private void RefreshInfo()
    {
        _customizationManager.UpdateSelectionSwitchInfo(_switchType, _listOfChoice[_currentVariantIndex] );
        SetValueOnView(_listOfChoice[_currentVariantIndex]);
        // The list reload runs SetFirstElement, which reports the clamped value again, refreshes
        // the manager and resets the arrows.
        GetListByTypeOfSwitch();
        HideShowArrow();
    }

    /// <summary>
    /// For color and shape types the index is taken from the manager's current view; for other
    /// types it resets to 0. The list then loaded is the one for the switchType argument, which can
    /// differ from this switch's own type.
    /// </summary>
    public void RefreshListUnderType(SwitchType switchType)
    {
        switch (_switchType)
        {
            case SwitchType.ColorObject:
                _currentVariantIndex = _customizationManager.GetIndexForViewedMaterial();
                break;
            case SwitchType.ShapeObject:
                _currentVariantIndex = _customizationManager.GetIndexForViewedShape();
                break;
            case SwitchType.ColorOfPartOfObject:
                _currentVariantIndex = _customizationManager.GetIndexForViewedMaterialForParts();
                break;
            case SwitchType.ShapeOfPartOfObject:
                _currentVariantIndex = _customizationManager.GetIndexForViewedShapeForParts();
                break;
            default:
                _currentVariantIndex = 0;
                break;
        }
        
        GetListByTypeOfSwitch(switchType);
    }
    
    public void GetListByTypeOfSwitch()
    {
        switch (_switchType)
        {
            case SwitchType.Room:
                GetListOfRooms();
                break;
            case SwitchType.Object:
                GetListOfObjects();
                break;
            case SwitchType.ColorObject:
                GetListColorsOfObject();
                break;
            case SwitchType.ShapeObject:
                GetListOfShapes();
                break;
            case SwitchType.PartOfObject:
                GetListOfParts();
                break; 
            case SwitchType.ColorOfPartOfObject:
                GetListOfPartsColor();
                break;
            case SwitchType.ShapeOfPartOfObject:
                GetListOfPartsShape();
                break;
        }
    }

    private void GetListByTypeOfSwitch(SwitchType switchType)
    {
        switch (switchType)
        {
            case SwitchType.Room:
                GetListOfRooms();
                break;
            case SwitchType.Object:
                GetListOfObjects();
                break;
            case SwitchType.ColorObject:
                GetListColorsOfObject();
                break;
            case SwitchType.ShapeObject:
                GetListOfShapes();
                break;
            case SwitchType.PartOfObject:
                GetListOfParts();
                break; 
            case SwitchType.ColorOfPartOfObject:
                GetListOfPartsColor();
                break;
            case SwitchType.ShapeOfPartOfObject:
                GetListOfPartsShape();
                break;
        }
    }

    private void GetListOfRooms()
    {
        // All Room enum names are listed except those in the manager's BlockedRooms. The Contains
        // check skips names that are already absent.
        _listOfChoice = Enum.GetValues(typeof(Room)).Cast<Room>().Select(room => room.ToString()).ToList();
        foreach (var item in _customizationManager.BlockedRooms)
            if (_listOfChoice.Contains(item.ToString()))
                _listOfChoice.Remove(item.ToString());

        SetFirstElement();
    }

    private void GetListOfObjects()
    {
        // Only this loader fetches the manager through MyServiceLocator when the injected field is
        // still null.
        if (_customizationManager == null)
        {
            MyServiceLocator.TryGetServiceLocatorComponent(out _customizationManager, false, true);
        }
        _listOfChoice = _customizationManager.SetAvailableObjectsForRoom();
        SetFirstElement();
    }

    private void GetListColorsOfObject()
    {
        _listOfChoice = _customizationManager.ShowAvailableColorsForObject();
        SetFirstElement();
    }

    private void GetListOfShapes()
    {
        _listOfChoice = _customizationManager.SetAvailableShapes();
        SetFirstElement();
    }

    private void GetListOfParts()
    {
        // Parts are listed only when the object has a colors list. A null colors list leaves
        // _listOfChoice null, and SetFirstElement then shows the not-available state.
        if (_customizationManager.ShowAvailableColorsForObject() == null)
        {
            _listOfChoice = null;
        }
        else
        {
            _listOfChoice = _customizationManager.SetAvailableParts();
        }
        
        SetFirstElement();
    }

    private void GetListOfPartsColor()
    {
        if (_customizationManager.ShowAvailableColorsForObject() == null)
        {
            _listOfChoice = null;
        }
        else
        {
            _listOfChoice = _customizationManager.SetAvailablePartsColor();
        }
        
        SetFirstElement();
    }

    private void GetListOfPartsShape()
    {
        
        if (_customizationManager.ShowAvailableColorsForObject() == null)
        {
            _listOfChoice = null;
        }
        else
        {
            _listOfChoice = _customizationManager.SetAvailablePartsShape();
        }
        
        SetFirstElement();
    }

    /// <summary>
    /// Deactivating the GameObject hides the label, the arrows and the image together.
    /// </summary>
    private void HideUIElements()
    {
        gameObject.SetActive(false);
    }

    private void ShowUIElements()
    {
        gameObject.SetActive(true);
    }
    
    private void HideShowArrow()
    {
        _arrowRight.SetActive(true);
        _arrowLeft.SetActive(true);

        // Both arrows are shown first and then hidden at the ends. With a single entry, index 0 is
        // both ends, so both arrows hide.
        if (_currentVariantIndex == _listOfChoice.Count - 1)
        {
            _arrowRight.SetActive(false);
        }

        if (_currentVariantIndex == 0)
        {
            _arrowLeft.SetActive(false);
        }
    }
}
