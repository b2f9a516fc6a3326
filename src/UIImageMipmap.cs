using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts on its image the sprite of a UIMipmap that fits the image's size.
/// </summary>
[RequireComponent(typeof(Image))]
public class UIImageMipmap : MonoBehaviour
{
    [SerializeField] private Image _image;

    public void SetMipmap(UIMipmap mipmap)
    {
        if (_image == null)
            _image = GetComponent<Image>();

        Vector2 size = _image.rectTransform.sizeDelta;
        _image.sprite = mipmap != null ? mipmap.GetSprite(Mathf.Max(size.x, size.y)) : null;
    }
}
