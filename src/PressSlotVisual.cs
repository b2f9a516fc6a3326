/*
 * Tags a press slot object with a FormType value.
 */
using UnityEngine;

public class PressSlotVisual : MonoBehaviour
{
    public FormType FormType;
}
