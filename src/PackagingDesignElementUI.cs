using UnityEngine;

/// <summary>
/// Class that contains the ui element for packaging design item.
/// </summary>
public class PackagingDesignElementUI : BaseDesignElementUI
{
    /// <summary>
    /// The element information.
    /// </summary>
    private PackagingElementInfo _elementInfo;

    /// <summary>
    /// The method to initialize.
    /// </summary>
    public void Initialize(PackagingElementInfo shapeInfo, PackagingDesignElement chocolateDesignShape)
    {
        _elementInfo = shapeInfo;
        _designElement = chocolateDesignShape;
        // The references are stored before this check, so a null info still replaces the earlier
        // element.
        if (_elementInfo == null || _designElement == null)
        {
            return;
        }
        _iconSprite.sprite = shapeInfo.Icon;
    }
}
