// Stand-in for UnityEngine.Texture and Texture2D (Unity engine): a size and the pixels the game sets; nothing is uploaded to a GPU.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private readonly Color[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < _pixels.Length) throw new ArgumentException("SetPixels: the array holds fewer colors than the texture has pixels.");
            Array.Copy(colors, _pixels, _pixels.Length);
        }

        public void Apply() { }
    }
}
