/*
 * Shows one key-binding hint: the setting's displayed name, plus a glyph image or key label for
 * the control bound to its action on the current controller type. The two-argument Activate stores
 * the setting asset, and the one-argument overload reuses it, doing nothing until one has been
 * stored. Bindings are looked up in player 0's enabled Rewired maps. For non-joystick types the
 * keyboard map is tried first, then the mouse map. The glyph comes from InputGlyphs, and the image
 * is then resized to the sprite's aspect ratio at its current height.
 */
using System.Linq;
using LMirman.RewiredGlyphs;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tooltip for the design.
/// </summary>
public class DesignTooltip : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _keyButtonLabelText = default;
    [SerializeField] private TextMeshProUGUI _keyDescriptionText = default;
    [SerializeField] private Image _buttonLabel = default;

    /// <summary>
    /// The player.
    /// </summary>
    private Player _player;

    /// <summary>
    /// The setting asset.
    /// </summary>
    private KeyBindingSettingAsset _settingAsset;

    /// <summary>
    /// The method to activate.
    /// </summary>
    public void Activate(ControllerType controllerType)
    {
        // Without an asset stored by the two-argument overload there is nothing to show, so the
        // call is ignored.
        if (_settingAsset == null)
        {
            return;
        }
        Activate(controllerType, _settingAsset);
    }

    /// <summary>
    /// The method to activate.
    /// </summary>
    public void Activate(ControllerType controllerType, KeyBindingSettingAsset settingAsset)
    {
        _player = ReInput.players.GetPlayer(0);
        _settingAsset = settingAsset;
        _keyDescriptionText.text = settingAsset.DisplayedName;
        
        TooltipControl control = TooltipControl.None;

        //Determine the maps available for use
        ActionElementMap[] actionElementMaps;
        // Any type other than Joystick, including a custom controller, searches the keyboard map
        // first and falls back to the mouse map only when no keyboard element is bound to the
        // action.
        if (controllerType != ControllerType.Joystick)
        {
            actionElementMaps = _player.controllers.maps
                .GetAllMaps().Where(map => map.enabled)
                .FirstOrDefault(map => map.controllerType == ControllerType.Keyboard)?
                .GetElementMapsWithAction(settingAsset.ActionId);
            control = TooltipControl.Keyboard;
            if (actionElementMaps == null || actionElementMaps.Length == 0)
            {
                actionElementMaps = _player.controllers.maps
                    .GetAllMaps().Where(map => map.enabled)
                    .FirstOrDefault(map => map.controllerType == ControllerType.Mouse)?
                    .GetElementMapsWithAction(settingAsset.ActionId);
                // control records which map was searched last and later picks the glyph source; it
                // becomes Mouse even if the mouse map is also empty, but then the check below
                // returns early.
                control = TooltipControl.Mouse;
            }
        }
        else
        {
            actionElementMaps = _player.controllers.maps
                .GetAllMaps().Where(map => map.enabled)
                .FirstOrDefault(map => map.controllerType == controllerType)?
                .GetElementMapsWithAction(settingAsset.ActionId);
            control = TooltipControl.Gamepad;
        }

        // With no bound element in any map the image is hidden and only the description text
        // remains.
        if (actionElementMaps == null || actionElementMaps.Length == 0)
        {
            _buttonLabel.gameObject.SetActive(false);
            return;
        }
        _buttonLabel.gameObject.SetActive(true);

        // Only axis settings with a negative range ask for the negative pole; buttons and positive
        // or full-range axes use the positive one.
        Pole atAxisContribution = settingAsset.IsAxis && settingAsset.AxisRange == AxisRange.Negative ? Pole.Negative : Pole.Positive;
        Glyph mGlyph = null;
        AxisRange axisRange;

        // Only Keyboard and Mouse types pick a glyph here, and only Joystick in the next branch;
        // any other type leaves mGlyph null, so the method ends at the null check below.
        if (controllerType == ControllerType.Keyboard 
            || controllerType == ControllerType.Mouse)
        {
            _keyButtonLabelText.text = "";

            if (control == TooltipControl.Keyboard)
            {
                mGlyph = InputGlyphs.GetKeyboardGlyph(settingAsset.ActionId, atAxisContribution, out axisRange);

                // When the keyboard glyph is the shared placeholder, the key's text is shown over
                // it instead; the element is matched by AxisToPole, which unlike
                // atAxisContribution ignores IsAxis.
                if (mGlyph != null && mGlyph.FullSprite == InputGlyphs.NullGlyph.FullSprite)
                {
                    //Find if a label should be applied 
                    KeyCode? keyCode = actionElementMaps.FirstOrDefault(element => element.axisContribution == AxisToPole(settingAsset.AxisRange))?.keyCode;
                    // keyCode is null when no element has the matching pole; a null nullable's
                    // ToString gives an empty string, so the label stays empty and the image
                    // switches to the unbound glyph.
                    if (keyCode != null && !string.IsNullOrEmpty(keyCode.ToString()))
                    {
                        _keyButtonLabelText.text = KeyboardStringsUpdater.Keys[(KeyCode)keyCode];
                    }

                    if (string.IsNullOrEmpty(keyCode.ToString()))
                    {
                        mGlyph = InputGlyphs.UnboundGlyph;
                    }
                }
            }
            else if (control == TooltipControl.Mouse)
            {
                mGlyph = InputGlyphs.GetMouseGlyph(settingAsset.ActionId, atAxisContribution, out axisRange);
            }
        }
        else if (controllerType == ControllerType.Joystick)
        {
            if (control == TooltipControl.Gamepad)
            {
                _keyButtonLabelText.text = "";
                // Joystick glyphs depend on the last active joystick, so the same binding can show
                // different art on different devices.
                mGlyph = InputGlyphs.GetJoystickGlyph(settingAsset.ActionId, ReInput.controllers.GetLastActiveController<Joystick>(), atAxisContribution,
                    out axisRange);
            }
        }

        if (mGlyph == null)
        {
            return;
        }

        // GetSprite picks the sprite for the setting's axis range; a null sprite hides the image
        // again.
        _buttonLabel.sprite = mGlyph?.GetSprite(settingAsset.AxisRange);
        if (_buttonLabel.sprite == null)
        {
            _buttonLabel.gameObject.SetActive(false);
        }

        RectTransform rectTransform = _buttonLabel.GetComponent<RectTransform>();
        if (_buttonLabel.sprite != null)
        {
            // Width is scaled to keep the sprite's aspect ratio at the current height, e.g. a
            // 128×64 sprite in a rect 40 high becomes 80 wide.
            float effectiveSize = (_buttonLabel.sprite.rect.width * rectTransform.sizeDelta.y) / _buttonLabel.sprite.rect.height;
            rectTransform.sizeDelta = new Vector2(effectiveSize, rectTransform.sizeDelta.y);
            _buttonLabel.rectTransform.anchoredPosition = Vector2.zero;
        }
        // The rebuild is queued even when the image was hidden, so the surrounding layout updates
        // in both cases.
        LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
    }
    /// <summary>
    /// Full and Positive ranges both map to the positive pole; only Negative maps to the negative
    /// one.
    /// </summary>
    private Pole AxisToPole(AxisRange axisRange) => axisRange == AxisRange.Negative ? Pole.Negative : Pole.Positive;

    /// <summary>
    /// The controls that can be taken.
    /// </summary>
    private enum TooltipControl
    {
        /// <summary>
        /// Starting value in Activate; every branch overwrites it before it is read.
        /// </summary>
        None,
        Keyboard,
        Mouse,
        Gamepad
    }
}
