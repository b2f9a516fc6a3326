/*
 * Extends the base interaction check for a syringe: when the item in interaction is an ingredient
 * container, it adds reasons for both full, both empty, more than one ingredient, a use type other
 * than _availableIngredientUseType, or an ingredient type that differs from the syringe's own.
 */
using System.Collections.Generic;
using UnityEngine;

public class SyringeContainer : IngredientContainer
{
    [SerializeField] private IngredientUseType _availableIngredientUseType;
    public IngredientUseType AvailableIngredientUseType => _availableIngredientUseType;

    public override bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null, ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        // The base result is ignored, but its reasons stay in the shared set and still block.
        base.CanBeInteractedWith(out failureReasons, caller, itemInHand, itemInInteraction);

        if (itemInInteraction != null && itemInInteraction.TryGetServiceLocatorComponent(out IngredientContainer ingredientContainer)) 
        {
            // Only both full blocks, since one side can still receive.
            if (ingredientContainer.IsFull && IsFull)
            {
                failureReasons.Add(FailureReason.IsFull);
            }

            if (ingredientContainer.IsEmpty && IsEmpty)
            {
                failureReasons.Add(FailureReason.IsEmpty);
            }
            
            var ingredients = ingredientContainer.IngredientsParameters;
            if (ingredients != null && ingredients.Count > 0)
            {
                if (ingredientContainer.IngredientsParameters.Count > 1)
                {
                    failureReasons.Add(FailureReason.IncorrectAmount);
                }
                else if (ingredientContainer.IngredientsParameters[0].UseType 
                         != _availableIngredientUseType)
                {
                    failureReasons.Add(FailureReason.IncorrectIngredients);
                }
                else if (!IsEmpty 
                         && ingredientContainer.IngredientsParameters[0].Type 
                         != IngredientsParameters[0].Type)
                {
                    failureReasons.Add(FailureReason.IncorrectIngredients);
                }
            }
        }

        return failureReasons.Count == 0;
    }
}
