using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class that contains the design load item.
/// </summary>
public class PackagingDesignLoadItem : BaseDesignLoadShapeItem
{
    [SerializeField] private TextMeshProUGUI _packageType = default;

    /// <summary>
    /// The save information.
    /// </summary>
    private PackagingLayoutSaveInfo _saveInfo;

    /// <summary>
    /// The design controller.
    /// </summary>
    private PackagingDesignController _pakagingDesignController;

    /// <summary>
    /// The method to initialize.
    /// </summary>
    public void Initialize(PackagingDesignController pakagingDesignController, PackagingLayoutSaveInfo saveInfo, DesignSaveLoadUI designSaveLoadShapeUI)
    {
        // On a null argument every field keeps its earlier value, and a later load or delete works
        // on that.
        if (pakagingDesignController == null || saveInfo == null)
        {
            return;
        }
        _designSaveLoadShapeUI = designSaveLoadShapeUI;
        _pakagingDesignController = pakagingDesignController;
        _saveInfo = saveInfo;
        _name.text = _saveInfo.PackagingName;
        _packageType.text = string.Format("({0})", TranslationKeys.GetTranslation(TranslationKeys.BaseShapeType, _saveInfo.PackageType.ToString()));

        // Default layouts cannot be deleted.
        if (_saveInfo.IsDefault)
        {
            DisableDeleteButton();
        }
    }

    /// <summary>
    /// The method to load a load item.
    /// </summary>
    public override void OnLoad()
    {
        // The elements are loaded before the base class handles the load.
        _pakagingDesignController.LoadElements(_saveInfo);
        base.OnLoad();
    }

    /// <summary>
    /// The method to delete.
    /// </summary>
    public override void OnDelete()
    {
        // The save is removed from the controller list before the base class handles the delete.
        _pakagingDesignController.DeletePackageFromSavedList(_saveInfo);
        base.OnDelete();
    }
}
