/*
 * One saved decorating layout in the save/load list. It shows the saved name, disables delete for
 * default layouts, and sends load and delete to the decorating controller before the base class
 * does its own handling.
 */
using DG.Tweening;
using UnityEngine;

public class DecoratingDesignLoadItem : BaseDesignLoadShapeItem
{
    private DecoratingLayoutSaveInfo _saveInfo;
    private DecoratingDesignController _decoratingDesignController;

    public void Initialize(DecoratingDesignController decoratingDesignController, DecoratingLayoutSaveInfo saveInfo, DesignSaveLoadUI designSaveLoadShapeUI)
    {
        // With a missing controller or save info nothing is stored and no name is shown.
        if (decoratingDesignController == null || saveInfo == null)
        {
            return;
        }
        _designSaveLoadShapeUI = designSaveLoadShapeUI;
        _decoratingDesignController = decoratingDesignController;
        _saveInfo = saveInfo;
        _name.text = _saveInfo.DecoratingName;

        if (_saveInfo.IsDefault)
        {
            DisableDeleteButton();
        }
    }

    public override void OnLoad()
    {
        // The layout is loaded before the base handling runs.
        _decoratingDesignController.LoadElements(_saveInfo);
        base.OnLoad();
    }

    public override void OnDelete()
    {
        _decoratingDesignController.DeleteDecoratingFromSavedList(_saveInfo);
        base.OnDelete();
    }
}
