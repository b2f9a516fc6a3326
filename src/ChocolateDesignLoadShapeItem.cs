/*
 * Row for one saved chocolate shape layout. It shows the layout name and the translated base shape
 * type in parentheses, and it blocks deletion of default layouts. Loading hands the layout to the
 * controller before the base class closes the window. Deleting removes the layout from the
 * controller's saved list before the base class destroys the row.
 */
using TMPro;
using UnityEngine;

public class ChocolateDesignLoadShapeItem : BaseDesignLoadShapeItem
{
    [SerializeField]
    private TextMeshProUGUI _shapeType;
    
    private ShapeLayoutSaveInfo _saveShapesInfo;
    private ChocolateDesignController _chocolateDesignController;

    public void Initialize(ChocolateDesignController chocolateDesignController, ShapeLayoutSaveInfo saveShapesInfo, DesignSaveLoadUI designSaveLoadShapeUI)
    {
        if (chocolateDesignController == null || saveShapesInfo == null)
        {
            return;
        }

        _designSaveLoadShapeUI = designSaveLoadShapeUI;
        _chocolateDesignController = chocolateDesignController;
        _saveShapesInfo = saveShapesInfo;
        
        _name.text = _saveShapesInfo.ShapeName;
        // The enum value's name is the lookup key in the base-shape-type translation group, and
        // the result is wrapped in parentheses.
        _shapeType.text = string.Format("({0})",TranslationKeys.GetTranslation(TranslationKeys.BaseShapeType,_saveShapesInfo.BaseShapeType.ToString())) ;

        // Default layouts keep their row, but its delete button is not interactable.
        if (_saveShapesInfo.IsDefault)
        {
            DisableDeleteButton();
        }
    }

    public override void OnLoad()
    {
        _chocolateDesignController.LoadShapes(_saveShapesInfo);
        base.OnLoad();
    }

    public override void OnDelete()
    {
        _chocolateDesignController.DeleteShapeFromSavedList(_saveShapesInfo);
        base.OnDelete();
    }
}
