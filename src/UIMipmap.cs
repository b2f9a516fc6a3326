using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One icon drawn at several sizes, so a UI image can use the one that fits it.
/// </summary>
[CreateAssetMenu(fileName = "UI Mipmap", menuName = "ScriptableObjects/UI/UI Mipmap")]
public class UIMipmap : ScriptableObject
{
    [SerializeField] private List<Sprite> _sprites = new();

    /// <summary>
    /// The smallest sprite at least as large as the size, or the largest when none is; null when
    /// there are no sprites.
    /// </summary>
    public Sprite GetSprite(float size)
    {
        Sprite largest = null;
        foreach (Sprite sprite in _sprites.Where(sprite => sprite != null).OrderBy(SpriteSize))
        {
            if (SpriteSize(sprite) >= size)
                return sprite;
            largest = sprite;
        }

        return largest;
    }

    private static float SpriteSize(Sprite sprite)
    {
        return Mathf.Max(sprite.rect.width, sprite.rect.height);
    }
}
