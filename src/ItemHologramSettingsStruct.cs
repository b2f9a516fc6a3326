/*
 * Serializable hologram placement settings: orientation, snapping grid size, rotation step and
 * overlap-check layers.
 */
using System;
using UnityEngine;

[Serializable]
public struct ItemHologramSettings
{
    public bool IsVertical;
    public float SnappingGridSize;
    public float SnappingRotationAngle;
    public LayerMask OverLappingLayerMask;
}
