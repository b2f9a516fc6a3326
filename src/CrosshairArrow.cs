/*
 * Pairs a crosshair arrow kind with the scene object that draws it, and shows or hides that
 * object.
 */
using System;
using UnityEngine;

[Serializable]
public class CrosshairArrow
{
    public CrosshairArrowType ArrowType;
    public GameObject ArrowGameObject;

    public void ToggleArrow(bool toggle)
    {
        ArrowGameObject.SetActive(toggle);
    }
}
