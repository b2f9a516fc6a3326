/*
 * One row of the shape selection window: shows a saved layout's name and its translated base shape
 * type. OnLoad applies the layout to the press and closes the window.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class PressSelectShapeItem : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _shapeName;
    [SerializeField] private TextMeshProUGUI _shapeType;
    [SerializeField] private Button _button;
    [SerializeField] private UITooltipTrigger _tooltipTrigger;

    private ShapeLayoutSaveInfo _saveShapesInfo;
    private Press _press;
    private PressSelectShapeUI _pressSelectShapeUI;

    /// <summary>
    /// Rows whose base shape doesn't match are not clickable and show a tooltip instead; a null
    /// press or layout leaves the row unset.
    /// </summary>
    public void Initialize(Press press, ShapeLayoutSaveInfo saveShapesInfo, PressSelectShapeUI pressSelectShapeUI, bool active)
    {
        if (press == null || saveShapesInfo == null)
            return;

        _button.interactable = active;
        _tooltipTrigger.enabled = !active;

        _pressSelectShapeUI = pressSelectShapeUI;
        _press = press;
        _saveShapesInfo = saveShapesInfo;

        _shapeName.text = _saveShapesInfo.ShapeName;
        _shapeType.text = $"({TranslationKeys.GetTranslation(TranslationKeys.BaseShapeType, _saveShapesInfo.BaseShapeType.ToString())})";
    }

    public void OnLoad()
    {
        _press.SetShapeInfo(_saveShapesInfo);
        _pressSelectShapeUI.CloseThisWindow();
    }
}
