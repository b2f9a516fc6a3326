/*
 * Row widget that mirrors one placed design element in a list. Hovering toggles the element's
 * highlight, the delete handler removes the element and this row, and the take handler asks the
 * element to select itself. Subclasses assign _designElement in their own initialization, and
 * until then every handler returns without doing anything.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseDesignElementUI : MonoBehaviour
{
    [Header("References")]
    [SerializeField]
    protected UIImageMipmap _icon;
    [SerializeField]
    protected TextMeshProUGUI _name;
    [SerializeField]
    protected Image _iconSprite;

    protected BaseDesignElement _designElement;

    public BaseDesignElement DesignElement => _designElement;

    public void OnShapeHighlightOn()
    {
        SetShapeHighlight(true);
    }

    public void OnShapeHighlightOff()
    {
        SetShapeHighlight(false);
    }

    public void OnDelete()
    {
        if (_designElement == null)
        {
            return;
        }

        // The scene element is destroyed together with its list row, not just the row.
        Destroy(_designElement.gameObject);
        Destroy(gameObject);
    }
    
    public void OnTakeElement()
    {
        if (_designElement == null)
        {
            return;
        }

        _designElement.SelectThisElementFromUI();
    }

    private void SetShapeHighlight(bool toggle)
    {
        if (_designElement == null)
        {
            return;
        }

        _designElement.SetHighlight(toggle);
    }
}
