// Stand-in for EPOOutline.Outlinable (Easy Performant Outline): holds the outline colour and drawing mode the game sets.
using System;
using UnityEngine;

namespace EPOOutline
{
    public enum OutlinableDrawingMode { Normal, ZOnly }

    public class Outlinable : MonoBehaviour
    {
        [Serializable]
        public class OutlineProperties
        {
            [SerializeField] private Color color = Color.yellow;
            public Color Color { get => color; set => color = value; }
        }

        [SerializeField] private OutlineProperties outlineParameters = new OutlineProperties();
        [SerializeField] private OutlinableDrawingMode drawingMode = OutlinableDrawingMode.Normal;

        public OutlineProperties OutlineParameters => outlineParameters;
        public OutlinableDrawingMode DrawingMode { get => drawingMode; set => drawingMode = value; }
    }
}
