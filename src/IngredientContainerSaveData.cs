/*
 * Serializable save record of a container's ingredients, failed flag and original amount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class IngredientContainerSaveData : ItemSaveData
{
    /// <summary>
    /// SerializeReference keeps each list entry's runtime subtype.
    /// </summary>
    [SerializeReference] public List<IngredientSaveData> IngredientsSaveData = new List<IngredientSaveData>();
    [SerializeReference] public bool Failed;
    [SerializeReference] public int OriginalAmount;
}
