/*
 * Finds all PopUps below this object, inactive ones too, once Initialize runs.
 */
using UnityEngine;

public class PopUpSystem : MonoBehaviour
{   
    public PopUp[] PopUps { get; private set; }

    public void Initialize()
    {
        PopUps = GetComponentsInChildren<PopUp>(true);
    }
}
