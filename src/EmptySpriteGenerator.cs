/*
 * Builds a new 64 by 64 gray sprite with white lines on each call, centered on its pivot.
 */
using UnityEngine;

public static class EmptySpriteGenerator
{
    public static Sprite GenerateEmptySprite()
    {
        Texture2D texture = new Texture2D(64, 64);
        Color[] colors = new Color[texture.width * texture.height];
        for (int i = 0; i < colors.Length; i++)
        {
            // Because 64 is a multiple of 4, i % 4 == 0 falls on columns 0, 4, 8 and so on in
            // every row, giving one-pixel white vertical lines every fourth column.
            colors[i] = (i % 4 == 0) ? Color.white : Color.gray;
        }
        texture.SetPixels(colors);
        texture.Apply();
        Rect rect = new Rect(0, 0, texture.width, texture.height);
        Vector2 pivot = new Vector2(0.5f, 0.5f);
        return Sprite.Create(texture, rect, pivot);     
    }
}
