/*
 * Holds an inspector-assigned array of ingredient points behind a getter-only property.
 */
using System;
using UnityEngine;

[Serializable]
public class IngredientStats
{
    [SerializeField] private IngredientPoint[] _ingredientPoints;
    public IngredientPoint[] IngredientPoints => _ingredientPoints;
}
