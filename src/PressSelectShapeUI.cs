/*
 * Fills the selection window with one row per saved shape layout, listing layouts matching the
 * current base shape first; only those rows are clickable.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class PressSelectShapeUI : BaseSelectUI
{
    [SerializeField] private PressSelectShapeItem _pressSelectShapeItemPrefab;
    private Press _press;

    public void InitializeWindow(UnityAction onBack, Press press, BaseShape baseShape)
    {
        _onBack = onBack;
        _backButton.onClick.AddListener(_onBack);

        _press = press;
        CreateShapes(baseShape);
    }

    private void CreateShapes(BaseShape baseShape)
    {
        // OrderBy on a bool puts false, which marks the matching layouts, before true.
        foreach (ShapeLayoutSaveInfo info in _designerManager.ShapeLayouts.OrderBy(info => info.BaseShapeType != baseShape).ToArray())
        {
            Instantiate(_pressSelectShapeItemPrefab, _contentParent).Initialize(_press, info, this, info.BaseShapeType == baseShape);
        }
    }
}
