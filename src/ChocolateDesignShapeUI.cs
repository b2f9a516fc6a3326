/*
 * Placed-shape row for the chocolate designer. It keeps the shape's info, links the base row to
 * its scene shape and shows the shape's icon.
 */
using UnityEngine;

public class ChocolateDesignShapeUI : BaseDesignElementUI
{
    private DesignShapeInfo _shapeInfo;
    public DesignShapeInfo DesignShapeInfo => _shapeInfo;

    public void Initialize(DesignShapeInfo shapeInfo, ChocolateDesignShape chocolateDesignShape)
    {
        _shapeInfo = shapeInfo;
        _designElement = chocolateDesignShape;
        
        if (_shapeInfo == null || _designElement == null)
        {
            return;
        }

        _iconSprite.sprite = shapeInfo.Icon;
    }
}
