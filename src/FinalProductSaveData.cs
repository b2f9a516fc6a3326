/*
 * Serializable save record for a finished product's ingredient, layouts, icing, NoozleIndex and
 * selected price.
 */
using System;
using UnityEngine;

[Serializable]
public class FinalProductSaveData : ItemSaveData
{
    /// <summary>
    /// SerializeReference stores the ingredient's runtime subtype, not just IngredientSaveData.
    /// </summary>
    [SerializeReference] public IngredientSaveData IngredientSaveData;
    public ShapeLayoutSaveInfo ShapeLayout;
    public PackagingLayoutSaveInfo PackagingLayout;
    public DecoratingLayoutSaveInfo DecoratingLayout;
    [SerializeReference] public IngredientSaveData Icing;
    public int NoozleIndex = -1;
    public int SelectedPrice;
}
