/*
 * Shared serialized references (icon mipmap, name label and icon image) for design item list
 * entries.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseDesignItemUI : MonoBehaviour
{
    [SerializeField]
    protected UIImageMipmap _icon;
    [SerializeField]
    protected TextMeshProUGUI _name;
    [SerializeField]
    protected Image _iconSprite;
}
