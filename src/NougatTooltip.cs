/*
 * Shows the on-screen prompt for one input action, hidden while the AI controller is in
 * maintenance mode or at the docking station. Each frame, Update matches visibility to those two
 * flags. When the last active controller type changes, it refreshes the icon from the current
 * glyph and the key name from player 0's keyboard map. CustomStart hides the prompt at start if
 * either flag already holds.
 */
using System.Linq;
using LMirman.RewiredGlyphs;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NougatTooltip : MonoBehaviour, IServiceLocatorComponent, IStartable
{
    /// <summary>
    /// Rewired action id used both to find the glyph and to find the keyboard binding.
    /// </summary>
    [SerializeField]
    private int _actionId = 16;

    [ServiceLocatorComponent(true)]
    private AIController _aiController;
    [SerializeField]
    private Image _icon;

    [SerializeField]
    private TextMeshProUGUI _keyName;

    [SerializeField]
    private GameObject _objectToDisable;

    private ControllerType _currentControllerType;
    public ServiceLocator MyServiceLocator { get; set; }

    public void CustomStart()
    {
        if (_aiController.IsInMaintenanceMode || _aiController.IsInDockingStation)
        {
            SetActive(false);
        }
    }

    private void SetActive(bool active)
    {
        _objectToDisable.SetActive(active);
    }

    private void Update()
    {
        if (_aiController.IsInMaintenanceMode || _aiController.IsInDockingStation)
        {
            if (_objectToDisable.activeInHierarchy)
            {
                SetActive(false);
            }
            return;
        }
        else if(!_objectToDisable.activeInHierarchy)
        {
            SetActive(true);
        }

        // If no controller has been used yet, the stored type is kept, so no refresh happens.
        ControllerType lastControllerType = ReInput.controllers.GetLastActiveController()?.type ?? _currentControllerType;
        if (lastControllerType != _currentControllerType)
        {
            _currentControllerType = lastControllerType;
            UpdateIcon();
        }
    }

    private void UpdateIcon()
    {
        _icon.sprite = FindIcon();
        // Takes player 0's first keyboard map and the first element bound to the action; a missing
        // map or binding gives a null key code.
        KeyCode? keyCode = ReInput.players.GetPlayer(0).controllers.maps.GetAllMaps().FirstOrDefault(map => map.controllerType == ControllerType.Keyboard)
            ?.GetElementMapsWithAction(_actionId).FirstOrDefault()?.keyCode;
        _keyName.text = KeyboardStringsUpdater.Keys[keyCode.Value];
    }

    private Sprite FindIcon()
    {
        // axisRange is not used; only the glyph's full sprite is returned, or null when there is
        // no glyph.
        Glyph glyph = InputGlyphs.GetCurrentGlyph(_actionId, out AxisRange axisRange);
        
        // ReSharper disable once ConvertTypeCheckToNullCheck
        if (!(glyph is null))
        {
            return glyph.FullSprite;
        }

        return null;
    }
}
