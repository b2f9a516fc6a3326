/*
 * Pairs a dropdown OptionData with the object it stands for, so a selection can be mapped back by
 * matching the OptionData reference.
 */
using TMPro;
using UnityEngine;

public class OptionDataObject<T> 
{
    public T OptionObject;
    public TMP_Dropdown.OptionData OptionData;

    public OptionDataObject(T optionObject, TMP_Dropdown.OptionData optionData)
    { 
        OptionObject = optionObject;
        OptionData = optionData;
    }
}
