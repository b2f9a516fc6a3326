/*
 * Asset that stores the ingredient list and a fallback icon and answers lookups by ingredient type
 * or, for chocolate, by chocolate type. Each lookup returns the first matching entry in list
 * order. Icons come from that entry's IngredientRecipeAdditionalInfo component. When no entry
 * matches, the icon lookups log a warning and return the default icon, while the ingredient
 * lookups return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "IngredientDatabase", menuName = "ScriptableObjects/Items/Ingredients/Ingredients Database")]
public class IngredientsDatabase : ScriptableObject
{
    [SerializeField]
    private List<Ingredient> _ingredients;
    
    [SerializeField]
    private UIMipmap _defaultIcon;

    public List<Ingredient> Ingredients => _ingredients;
    
    public UIMipmap GetIngredientIcon(IngredientType ingredientType)
    {
        // A null or empty list returns null at once, with no warning and no default icon.
        if (_ingredients is not { Count: > 0}) return null;
        
        var result = _ingredients.FirstOrDefault(ingredient => 
            ingredient.IngredientParameters.Type == ingredientType
        );

        if (result == null)
        {
            return GetDefaultIngredientIcon(ingredientType);
        }
        
        // A matching ingredient without the info component yields null rather than the default
        // icon, and a null Icon on the component is returned as is.
        if (!result.TryGetComponent<IngredientRecipeAdditionalInfo>(out var infoComponent))
        {
            return null;
        }

        return infoComponent.Icon;
    }

    public UIMipmap GetDefaultIngredientIcon(IngredientType ingredientType)
    {
        Debug.LogWarning(ingredientType + ": " + "Default icon was used!");
        return _defaultIcon;
    }
    
    public UIMipmap GetDefaultIngredientIcon(ChocolateType chocolateType)
    {
        Debug.LogWarning(chocolateType + ": " + "Default icon was used!");
        return _defaultIcon;
    }

    public UIMipmap GetIngredientIcon(ChocolateType chocolateType)
    {
        if (_ingredients is not { Count: > 0}) return null;
        
        // Only chocolate entries are checked, comparing the chocolate type IngredientUtilities
        // derives from each entry's parameters.
        var result = _ingredients.FirstOrDefault(ingredient => 
            ingredient.IngredientParameters.Type == IngredientType.Chocolate && 
            IngredientUtilities.GetChocolateType(ingredient.IngredientParameters) == chocolateType);

        if (result == null)
        {
            return GetDefaultIngredientIcon(chocolateType);
        }
        
        if (!result.TryGetComponent<IngredientRecipeAdditionalInfo>(out var infoComponent))
        {
            return null;
        }
        
        // Unlike the IngredientType overload, a missing icon on the component falls back to the
        // default icon here.
        if (infoComponent.Icon != null)
        {
            return infoComponent.Icon;
        }
        
        return GetDefaultIngredientIcon(chocolateType);
    }
    
    public Ingredient GetIngredient(IngredientType ingredientType)
    {
        if (_ingredients is not { Count: > 0}) return null;
        
        var result = _ingredients.FirstOrDefault(ingredient => 
            ingredient.IngredientParameters.Type == ingredientType
        );

        return result;
    }
    
    public Ingredient GetChocolate(ChocolateType chocolateType)
    {
        if (_ingredients is not { Count: > 0}) return null;
        
        var result = _ingredients.FirstOrDefault(ingredient => 
            ingredient.IngredientParameters.Type == IngredientType.Chocolate  && 
            IngredientUtilities.GetChocolateType(ingredient.IngredientParameters) == chocolateType);

        return result;
    }
}
