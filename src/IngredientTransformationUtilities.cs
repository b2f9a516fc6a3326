/*
 * Extension methods that tie an ingredient's temperature to the transformations a RecipeManager
 * holds for it. SetTransformationsByTemperature looks up the transformations for the ingredient's
 * type, or for its chocolate type, and subscribes one closure per transformation to the
 * temperature's OnValueChanged. Each closure re-reads the current temperature and tests it against
 * the transformation's threshold. On a match it calls Transform, which rewrites type, use type,
 * quality, consistency, physical form and additional parameters as the transformation's settings
 * allow. A type change clears the temperature subscriptions and rebuilds them for the new type,
 * while Clear removes both temperature and amount subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Manufacture;

public static class IngredientTransformationUtilities
{
    #region Methods
    /// <summary>
    /// Returns without touching existing subscriptions in several cases: either argument is null,
    /// the type is None, or the lookup fails or yields an empty list. Only a non-empty list
    /// replaces the current handlers.
    /// </summary>
    public static void SetTransformationsByTemperature(
        this IngredientParameters ingredientParameters, RecipeManager recipeManager)
    {
        if (ingredientParameters == null)
        {
            return;
        }

        if (recipeManager == null)
        {
            return;
        }
        
        if (ingredientParameters.Type == IngredientType.None)
        {
            return;
        }
        
        List<Transformation> transformations;
        // A chocolate whose ChocolateType parameter can be read is looked up by that chocolate
        // type. A chocolate without that parameter, and every other type, is looked up by
        // ingredient type.
        if (ingredientParameters.Type == IngredientType.Chocolate
            && ingredientParameters.TryGetParameterValue(ParameterType.ChocolateType, out ChocolateType chocolateType))
        {
            if (!recipeManager.TryGetTransformationForChocolateType(chocolateType, out transformations))
            {
                return;
            }
        }
        else
        {
            if (!recipeManager.TryGetTransformationsForType(ingredientParameters.Type, out transformations))
            {
                return;
            }
        }

        if (transformations == null
            || transformations.Count <= 0)
        {
            return;
        }
        
        // Clearing first keeps a repeated call from stacking duplicate handlers, since each call
        // subscribes one closure per transformation.
        ingredientParameters.Temperature.ClearAllActions();
        
        foreach (var transformation in transformations)
        {
            // Each closure captures this ingredient, transformation and manager, so it keeps
            // acting on them until the temperature actions are cleared.
            ingredientParameters.Temperature.OnValueChanged += CreateTransformationAction(ingredientParameters,
                transformation, recipeManager);
        }
    }

    /// <summary>
    /// Removes the actions subscribed to the temperature and amount values, including the
    /// transformation handlers added above. The parameter values themselves are left as they are.
    /// </summary>
    public static void Clear(this IngredientParameters ingredientParameters)
    {
        if (ingredientParameters == null)
        {
            return;
        }
        
        ingredientParameters.Temperature.ClearAllActions();
        ingredientParameters.Amount.ClearAllActions();
    }

    /// <summary>
    /// Returns null for a null transformation and for comparisons with no case here, such as None
    /// or IsNotEqual. Otherwise it returns a handler that ignores its float argument and reads the
    /// ingredient's current temperature when called.
    /// </summary>
    private static Action<float> CreateTransformationAction(IngredientParameters ingredient,
        Transformation transformation, RecipeManager recipeManager)
    {
        if (transformation == null)
        {
            return null;
        }
        
        Action<float> action = null;
        switch (transformation.Comparison)
        {
            case ComparisonType.IsEqual:
                action = f =>
                {
                    // Equality allows a tolerance strictly below 0.1. With a target of 100, a
                    // temperature of 100.05 transforms, while 100.2 does not.
                    if(!(Math.Abs(ingredient.Temperature.Value - transformation.Temperature) < 0.1))
                    {
                        return;
                    }
                    
                    Transform(ingredient, transformation, recipeManager);
                };
                break;
            case ComparisonType.IsLess:
                action = f =>
                {
                    if (!(ingredient.Temperature.Value < transformation.Temperature))
                    {
                        return;
                    }
                    
                    Transform(ingredient, transformation, recipeManager);
                };
                break;
            case ComparisonType.IsGreater:
                action = f =>
                {
                    if (!(ingredient.Temperature.Value > transformation.Temperature))
                    {
                        return;
                    }
                    
                    Transform(ingredient, transformation, recipeManager);
                };
                break;
            case ComparisonType.IsLessOrEqual:
                action = f =>
                {
                    if (!(ingredient.Temperature.Value <= transformation.Temperature))
                    {
                        return;
                    }
                    
                    Transform(ingredient, transformation, recipeManager);
                };
                break;
            case ComparisonType.IsGreaterOrEqual:
                action = f =>
                {
                    if (!(ingredient.Temperature.Value >= transformation.Temperature))
                    {
                        return;
                    }
                    
                    Transform(ingredient, transformation, recipeManager);
                };
                break;
            case ComparisonType.None:
            default:
                break;
        }

        return action;
    }

    /// <summary>
    /// Applies each change enabled in the transformation's settings whose target differs from the
    /// current value, and logs each one. It then raises OnTransformation if at least one change
    /// took place.
    /// </summary>
    private static void Transform(this IngredientParameters ingredient, Transformation transformation,
        RecipeManager recipeManager)
    {
        bool isTransformed = false;

        // An ingredient of type None is never retyped. Handlers are cleared before the type
        // changes and rebuilt afterwards for the new type, so the old type's transformations are
        // no longer subscribed. If the new type has no transformations, the ingredient is left
        // with no temperature handlers.
        if (transformation.Settings.ChangeType
            && ingredient.Type != transformation.TargetType
            && ingredient.Type != IngredientType.None)
        {
            ingredient.Temperature.ClearAllActions();
            
            Debug.Log($"Ingredient {ingredient.Type} is transforming...");

            ingredient.Type = transformation.TargetType;
            
            isTransformed = true;
            
            Debug.Log($"... into {ingredient.Type}!");
            
            SetTransformationsByTemperature(ingredient, recipeManager);
        }
        
        // As with the type, a use type of None is left unchanged. Quality, consistency and
        // physical form below have no such guard and change whenever they differ from the target.
        if (transformation.Settings.ChangeUseType
            && ingredient.UseType != transformation.TargetUseType
            && ingredient.UseType != IngredientUseType.None)
        {
            Debug.Log($"Ingredient {ingredient.Type} is transforming it's use type from {ingredient.UseType}...");

            ingredient.UseType = transformation.TargetUseType;
            
            isTransformed = true;
            
            Debug.Log($"... into {ingredient.UseType}!");
        }
        
        if (transformation.Settings.ChangeQuality
            && ingredient.Quality != transformation.TargetQuality)
        {
            Debug.Log($"Ingredient {ingredient.Type} is transforming it's quality from {ingredient.Quality}...");

            ingredient.Quality = transformation.TargetQuality;
            
            isTransformed = true;
            
            Debug.Log($"... into {ingredient.Quality}!");
        }
        
        if (transformation.Settings.ChangeConsistency
            && ingredient.Consistency != transformation.TargetConsistency)
        {
            Debug.Log($"Ingredient {ingredient.Type} is transforming it's consistency from {ingredient.Consistency}...");

            ingredient.Consistency = transformation.TargetConsistency;
            
            isTransformed = true;
            
            Debug.Log($"... into {ingredient.Consistency}!");
        }
        
        if (transformation.Settings.ChangePhysicalForm
            && ingredient.PhysicalForm != transformation.TargetPhysicalForm)
        {
            Debug.Log($"Ingredient {ingredient.Type} is transforming it's physical form from {ingredient.PhysicalForm}...");

            ingredient.PhysicalForm = transformation.TargetPhysicalForm;
            
            isTransformed = true;
            
            Debug.Log($"... into {ingredient.PhysicalForm}!");
        }

        // When parameter changes are disabled, or the list is null, no parameter is set, and
        // OnTransformation still follows an earlier change.
        var additionalParameters = transformation.Settings.ChangeParameters
            ? transformation.AdditionalParameters
            : null;
        
        // Null entries are skipped. A parameter counts as a change only if it differs from the
        // target value, passes every predicate and is actually set by TrySetParameterValue.
        foreach (var additionalParameter in (additionalParameters ?? new List<AdditionalParameter>()).Where(
                     additionalParameter => additionalParameter != null))
        {
            if (IngredientUtilities.AreParameterValuesEqual(ingredient, additionalParameter.ParameterType,
                    additionalParameter.ParameterValue.GetValue()))
            {
                continue;
            }
            
            if (!CheckPredicates(additionalParameter.Predicates, ingredient))
            {
                continue;
            }

            if (!ingredient.TrySetParameterValue(additionalParameter.ParameterType,
                    additionalParameter.ParameterValue.GetValue()))
            {
                continue;
            }
            
            isTransformed = true;
            
            Debug.Log($"Parameter {additionalParameter.ParameterType} is set to {additionalParameter.ParameterValue.GetValue()}!");
        }
        
        // OnTransformation fires once per call, however many fields changed, and not at all when
        // every target already matched.
        if (!isTransformed)
        {
            return;
        }
        
        transformation.OnTransformation?.Invoke();
    }

    /// <summary>
    /// Returns true when the list is null or empty, or when every non-null predicate holds.
    /// Predicates are combined with AND, and the first failing one ends the check.
    /// </summary>
    private static bool CheckPredicates(List<AdditionalParameterPredicate> predicates, IngredientParameters ingredient)
    {
        // Each local check returns false when the ingredient is null or lacks the predicate's
        // parameter. A missing parameter therefore fails every comparison except None.
        bool IsEqual(AdditionalParameterPredicate predicate)
        {
            if (ingredient == null)
            {
                return false;
            }

            if (!ingredient.TryGetParameter(predicate.ParameterType, out var parameter))
            {
                return false;
            }

            // Unlike the temperature test, equality here is exact, through Equals on the two
            // values, with no tolerance.
            bool isEqual = predicate.ParameterValue.GetValue().Equals(parameter.GetValue());
            Debug.Log($"Parameter {predicate.ParameterType} is equal to {predicate.ParameterValue.GetValue()}? {isEqual}");
            return isEqual;
        }
        
        bool IsNotEqual(AdditionalParameterPredicate predicate)
        {
            if (ingredient == null)
            {
                return false;
            }
            
            if (!ingredient.TryGetParameter(predicate.ParameterType, out var parameter))
            {
                return false;
            }
            
            bool isNotEqual = !predicate.ParameterValue.GetValue().Equals(parameter.GetValue());
            Debug.Log($"Parameter {predicate.ParameterType} is not equal to {predicate.ParameterValue.GetValue()}? {isNotEqual}");
            return isNotEqual;
        }

        bool IsLess(AdditionalParameterPredicate predicate)
        {
            if (ingredient == null)
            {
                return false;
            }
            
            if (!ingredient.TryGetParameter(predicate.ParameterType, out var parameter))
            {
                return false;
            }
            
            // Ordering checks cast both the parameter's value and the predicate's value to float,
            // so both must hold float values.
            var isLess = (float)parameter.GetValue() < (float)predicate.ParameterValue.GetValue();
            Debug.Log($"Parameter {predicate.ParameterType} is less than {predicate.ParameterValue.GetValue()}? {isLess}");
            return isLess;
        }
        
        bool IsGreater(AdditionalParameterPredicate predicate)
        {
            if (ingredient == null)
            {
                return false;
            }
            
            if (!ingredient.TryGetParameter(predicate.ParameterType, out var parameter))
            {
                return false;
            }

            var isGreater = (float)parameter.GetValue() > (float)predicate.ParameterValue.GetValue();
            Debug.Log($"Parameter {predicate.ParameterType} is greater than {predicate.ParameterValue.GetValue()}? {isGreater}");
            return isGreater;
        }
        
        if (predicates == null
            || predicates.Count <= 0)
        {
            return true;
        }
        
        // For example, take an IsGreater 5 predicate and an IsEqual true predicate on two
        // parameters holding 7 and false. The first check passes, the second fails, and the result
        // is false.
        foreach (var predicate in predicates)
        {
            if (predicate == null)
            {
                continue;
            }
            
            switch (predicate.Comparison)
            {
                // None and any value without a case impose no condition on the parameter.
                case ComparisonType.None:
                    break;
                case ComparisonType.IsEqual:
                    if (!IsEqual(predicate)) return false;
                    break;
                case ComparisonType.IsNotEqual:
                    if (!IsNotEqual(predicate)) return false;
                    break;
                case ComparisonType.IsLess:
                    if (!IsLess(predicate)) return false;
                    break;
                case ComparisonType.IsGreater:
                    if (!IsGreater(predicate)) return false;
                    break;
                case ComparisonType.IsLessOrEqual:
                    // The or-equal cases try exact equality first and fall back to the strict
                    // check. A value equal to the target passes without reaching the float cast,
                    // and a value that is not equal logs from both checks.
                    if (!(IsEqual(predicate) || IsLess(predicate))) return false;
                    break;
                case ComparisonType.IsGreaterOrEqual:
                    if (!(IsEqual(predicate) || IsGreater(predicate))) return false;
                    break;
                default:
                    break;
            }
        }
        
        return true;
    }
    #endregion
}
