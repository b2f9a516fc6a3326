/*
 * Static extension helpers for ingredient data, which is an IngredientParameters node with a Type,
 * UseType, Quality, Temperature, Amount, typed parameters and an optional IngredientsInside list
 * of child nodes. The helpers look up nodes and parameters by type, use type or parameter, either
 * at the top level of a list or by recursing through IngredientsInside. They derive combined
 * values such as average quality, average temperature and a weighted random pick. They also mutate
 * nodes: merging one ingredient into another, stripping children of a use type and recalculating
 * quality. Many list methods flatten the tree through GetAllIngredientParameters first, so their
 * results cover nested children as well as top-level entries.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Manufacture;


public static class IngredientUtilities
{
    #region Check For Specific Ingredient

    /// <summary>
    /// Looks only at the first top-level entry whose Type matches and does not search
    /// IngredientsInside. It yields that entry's Parameter&lt;T&gt; value, and returns false with a
    /// default value when no entry matches or that entry has no parameter of this kind and T.
    /// </summary>
    public static bool GetParameterValue<T>(this List<IngredientParameters> ingredientsParameters, IngredientType ingredientType,
        ParameterType parameterType, out T parameterValue)
    {
        parameterValue = default;

        var ingredientParameters = ingredientsParameters.FirstOrDefault(i => i.Type == ingredientType);
        if (ingredientParameters == null) return false;

        if (!ingredientParameters.TryGetParameter(parameterType, out Parameter<T> parameter)) return false;

        parameterValue = parameter.Value;

        return true;
    }

    /// <summary>
    /// Same lookup as GetParameterValue, but it hands back the Parameter&lt;T&gt; object instead of
    /// its Value, so the caller can read more than the value. The out argument is null whenever the
    /// result is false.
    /// </summary>
    public static bool TryGetParameter<T>(this List<IngredientParameters> ingredientsParameters, IngredientType ingredientType, ParameterType parameterType,
        out Parameter<T> parameter)
    {
        parameter = null;

        var ingredientParameters = ingredientsParameters.FirstOrDefault(i => i.Type == ingredientType);
        if (ingredientParameters == null) return false;

        if (!ingredientParameters.TryGetParameter(parameterType, out Parameter<T> _parameter)) return false;

        parameter = _parameter;

        return true;
    }


    /// <summary>
    /// A null or empty list gives false. Otherwise it is true as soon as any single entry passes
    /// the type check.
    /// </summary>
    public static bool CheckForIngredientType(this List<IngredientParameters> ingredientsParameters, IngredientType ingredientType)
    {
        if (ingredientsParameters == null || ingredientsParameters.Count <= 0) return false;

        return ingredientsParameters.Any(ingredientParameters => ingredientParameters.CheckForIngredientType(ingredientType, out _));
    }

    /// <summary>
    /// Searches one level deep only: the node itself, then the Type of its direct children. For
    /// example, a filling holding a chocolate that itself holds nuts matches Chocolate but not
    /// Nuts.
    /// </summary>
    public static bool CheckForIngredientType(this IngredientParameters ingredientParameters, IngredientType ingredientType)
    {
        if (ingredientParameters == null) return false;
        if (ingredientParameters.Type == ingredientType) return true;
        if (ingredientParameters.IngredientsInside == null || ingredientParameters.IngredientsInside.Count <= 0) return false;

        return ingredientParameters.IngredientsInside
            .Any(ingredient => ingredient.Type == ingredientType);
    }

    #endregion

    #region Chocolate Type

    /// <summary>
    /// Uses the list TryGetParameterValue below, so the ChocolateType comes from the first
    /// top-level entry that carries one, in list order. None is returned when no entry has it.
    /// </summary>
    public static ChocolateType GetChocolateType(this List<IngredientParameters> ingredientsParameters)
    {
        if (ingredientsParameters == null || ingredientsParameters.Count <= 0) return ChocolateType.None;

        return !ingredientsParameters.TryGetParameterValue(ParameterType.ChocolateType, out ChocolateType chocolateType)
            ? ChocolateType.None
            : chocolateType;
    }

    /// <summary>
    /// Gives None both for a null node and for a node without a ChocolateType parameter, so callers
    /// cannot tell the two cases apart.
    /// </summary>
    public static ChocolateType GetChocolateType(this IngredientParameters ingredientParameters)
    {
        if (ingredientParameters == null) return ChocolateType.None;

        return !ingredientParameters.TryGetParameterValue(ParameterType.ChocolateType, out ChocolateType chocolateType)
            ? ChocolateType.None
            : chocolateType;
    }

    #endregion

    #region Average Quality

    /// <summary>
    /// Calculates the average quality of a food based on its ingredients.
    /// </summary>
    public static IngredientQuality GetAverageQuality(this List<IngredientParameters> ingredientsParameters)
    {
        // An empty or null list counts as Basic quality rather than as an average of nothing.
        if (ingredientsParameters == null || ingredientsParameters.Count <= 0) return IngredientQuality.Basic;

        // A single waste or defective entry overrides the average and makes the whole result
        // Defective.
        if (ingredientsParameters.Any(ingredient => ingredient.UseType == IngredientUseType.Waste || ingredient.Quality == IngredientQuality.Defective))
        {
            return IngredientQuality.Defective;
        }

        var qualityList = ingredientsParameters.Select(ingredientParameters => ingredientParameters.Quality)
            .ToList();
        // Integer division truncates, so qualities with values 1, 2 and 2 sum to 5 and give 5 / 3
        // = 1, which rounds down.
        var averageQuality = qualityList.Sum(quality => (int)quality) / qualityList.Count;

        // The truncated number is turned back into the enum by its numeric value.
        return (IngredientQuality)Enum.ToObject(typeof(IngredientQuality), averageQuality);
    }

    /// <summary>
    /// Calculates the average quality of a food based on its ingredients (including all the ingredients inside).
    /// </summary>
    public static IngredientQuality GetAverageQuality(this IngredientParameters ingredientParameters)
    {
        // Flattens the node through GetAllIngredientParameters without cloning, then averages with
        // the list overload above. The waste and defective rule therefore also applies to nested
        // children.
        var allIngredientParameters = ingredientParameters?.GetAllIngredientParameters(false);

        return allIngredientParameters != null && allIngredientParameters.Count > 0
            ? allIngredientParameters.GetAverageQuality()
            : IngredientQuality.Basic;
    }

    /// <summary>
    /// Sets the quality of the main ingredient based on all the ingredients inside (including the ingredients inside of ingredientsInside).
    /// </summary>
    public static void SetAverageQuality(this IngredientParameters ingredientParameters)
    {
        if (ingredientParameters == null) return;

        // Overwrites the node's Quality in place with the value computed from its flattened
        // ingredients.
        ingredientParameters.Quality = ingredientParameters.GetAverageQuality();
    }

    #endregion

    #region Average Temperature

    /// <summary>
    /// Flattens every entry, children included, and takes the plain mean of Temperature.Value.
    /// Amounts are not weighted, so 20 and 40 give 30 whatever the quantities. Empty input gives 0.
    /// </summary>
    public static float GetAverageTemperature(this List<IngredientParameters> ingredientsParameters)
    {
        if (ingredientsParameters == null || ingredientsParameters.Count <= 0) return 0;

        var allIngredientParameters = ingredientsParameters.GetAllIngredientParameters(false);
        if (allIngredientParameters == null || allIngredientParameters.Count <= 0) return 0;

        return allIngredientParameters
            .Average(ingredient => ingredient.Temperature.Value);
    }

    /// <summary>
    /// Single-node form of the same unweighted mean over the flattened node. It also returns 0 when
    /// the node or its flattened list is empty.
    /// </summary>
    public static float GetAverageTemperature(this IngredientParameters ingredientParameters)
    {
        if (ingredientParameters == null) return 0;

        var allIngredientParameters = ingredientParameters.GetAllIngredientParameters(false);
        if (allIngredientParameters == null || allIngredientParameters.Count <= 0) return 0;

        return allIngredientParameters
            .Average(ingredient => ingredient.Temperature.Value);
    }

    #endregion
    
    #region Check Ingredient Types

    /// <summary>
    /// Checks for the given ingredient types.
    /// </summary>
    /// <param name="ingredientParameters">The ingredient parameters.</param>
    /// <param name="ingredientTypes">The ingredient types that can be used.</param>
    /// <param name="checkForAll">If it checks for all the ingredient types given, if false it checks if it has a higher or same amount.</param>
    public static bool CheckForIngredientTypes(this List<IngredientParameters> ingredientParameters, List<IngredientType> ingredientTypes,
        bool checkForAll = false, bool checkOnlyParent = false)
    {
        // Both an empty ingredient list and an empty type list give false.
        if (ingredientParameters == null || ingredientParameters.Count <= 0) return false;
        if (ingredientTypes == null || ingredientTypes.Count <= 0) return false;

        // Every requested type must appear, either as an entry or as a direct child of an entry,
        // or the check fails.
        foreach (var ingredientType in ingredientTypes)
            if (!ingredientParameters.CheckForIngredientType(ingredientType))
                return false;

        // When checkForAll is set, the top-level entries must also contain nothing outside the
        // requested types. For example, [Chocolate, Nuts] checked against [Chocolate] passes by
        // default but fails with checkForAll.
        if (!checkForAll) return true;

        return !ingredientParameters.Select(ingredient => ingredient.Type).ToList()
            .Except(ingredientTypes).Any();
    }

    /// <summary>
    /// Checks for the given ingredient types.
    /// </summary>
    /// <param name="thisIngredientParameters">The main ingredient parameters.</param>
    /// <param name="otherIngredientParameters">The other ingredient parameters.</param>
    /// <param name="checkForAll">If it checks for all the ingredient types given, if false it checks if it has a higher or same amount.</param>
    public static bool CheckForIngredientTypes(this List<IngredientParameters> thisIngredientParameters, List<IngredientParameters> otherIngredientParameters,
        bool checkForAll = false)
    {
        // Both lists must be non-empty and equally long before any type matching is done.
        if (thisIngredientParameters == null || thisIngredientParameters.Count <= 0) return false;
        if (otherIngredientParameters == null || otherIngredientParameters.Count <= 0) return false;
        if (thisIngredientParameters.Count != otherIngredientParameters.Count) return false;

        foreach (var ingredientParameter in thisIngredientParameters)
        {
            // The partner is searched recursively, so a type in this list may be matched by an
            // entry nested inside the other list.
            if (!otherIngredientParameters.TryGetIngredientParameterForType(ingredientParameter.Type, out var result))
                return false;

            // Chocolate entries must also agree on ChocolateType. If either side lacks that
            // parameter the comparison returns false, so the whole check fails.
            if (ingredientParameter.Type == IngredientType.Chocolate)
            {
                if (!ingredientParameter.TryCompareParameterValue(result, ParameterType.ChocolateType))
                    return false;
            }
        }

        // Unlike the loop above, Except works only on top-level types, so a type found nested in
        // the other list still fails this step.
        if (!checkForAll) return true;

        var thisIngredientTypes = thisIngredientParameters.Select(ingredient => ingredient.Type).ToList();
        var otherIngredientTypes = otherIngredientParameters.Select(ingredient => ingredient.Type).ToList();

        return !thisIngredientTypes.Except(otherIngredientTypes).Any();
    }

    /// <summary>
    /// Checks for the given ingredient types.
    /// </summary>
    /// <param name="ingredientParameters">The ingredient parameters.</param>
    /// <param name="ingredientTypes">The ingredient types that can be used.</param>
    /// <param name="checkForAll">If it checks for all the ingredient types given, if false it checks if it has a higher or same amount.</param>
    public static bool CheckForIngredientTypes(this IngredientParameters ingredientParameters, List<IngredientType> ingredientTypes,
        bool checkForAll = false)
    {
        // Only the children are checked against the types; the node's own Type is ignored. A node
        // with no children is false.
        if (ingredientParameters.IngredientsInside is not { Count: > 0 }) return false;
        if (ingredientTypes == null || ingredientTypes.Count <= 0) return false;

        return ingredientParameters.IngredientsInside
            .CheckForIngredientTypes(ingredientTypes, checkForAll, false);
    }
    
    #endregion

    /// <summary>
    /// Counts only the entries at this level whose UseType is Additive, Filling or Icing, and does
    /// not recurse.
    /// </summary>
    public static int GetAmountOfExtraIngredients(this List<IngredientParameters> allIngredientsParameters)
    {
        if (allIngredientsParameters == null || allIngredientsParameters.Count <= 0) return 0;

        return allIngredientsParameters.Count(ingredient => ingredient.UseType is
        (IngredientUseType.Additive or IngredientUseType.Filling or IngredientUseType.Icing));
    }

    /// <summary>
    /// Flattens the node with the default clone flag first, so nested extras are counted too.
    /// </summary>
    public static int GetAmountOfExtraIngredients(this IngredientParameters ingredientParameters)
    {
        if (ingredientParameters == null) return 0;

        var allIngredientParameters = ingredientParameters.GetAllIngredientParameters();
        if (allIngredientParameters == null || allIngredientParameters.Count <= 0) return 0;

        var amount = allIngredientParameters.GetAmountOfExtraIngredients();

        return amount;
    }

    #region Try Get IngredientParameter/s

    /// <summary>
    /// Shorthand when only the presence of the type matters and the found node is not needed.
    /// </summary>
    public static bool TryGetIngredientParameterForType(this List<IngredientParameters> ingredientsParameters, IngredientType ingredientType)
    {
        return ingredientsParameters.TryGetIngredientParameterForType(ingredientType, out _);
    }

    /// <summary>
    /// Top-level entries are checked first. Only then does the search descend depth-first into each
    /// entry that has children, and the first match found is returned.
    /// </summary>
    public static bool TryGetIngredientParameterForType(this List<IngredientParameters> ingredientsParameters,
        IngredientType ingredientType, out IngredientParameters ingredientParameters)
    {
        ingredientParameters = null;

        if (ingredientsParameters == null || ingredientsParameters.Count <= 0) return false;

        ingredientParameters = ingredientsParameters.FirstOrDefault(parameters => parameters.Type == ingredientType);
        if (ingredientParameters != null) return true;

        foreach (var ingredientParameter in ingredientsParameters
            .Where(parameters => parameters.IngredientsInside is { Count: > 0 }))
        {
            if (!ingredientParameter.IngredientsInside.TryGetIngredientParameterForType(ingredientType, out ingredientParameters)) continue;

            return true;
        }

        // Each failed recursive call resets the out value to null, so reaching this line yields
        // false.
        return ingredientParameters != null;
    }

    /// <summary>
    /// A node without children returns false even when its own Type matches. Only nodes that have
    /// children can match themselves.
    /// </summary>
    public static bool TryGetIngredientParameterForType(this IngredientParameters ingredientParameters,
        IngredientType ingredientType, out IngredientParameters ingredientParametersResult)
    {
        ingredientParametersResult = null;
        if (ingredientParameters?.IngredientsInside is not { Count: > 0 }) return false;

        if (ingredientParameters.Type == ingredientType)
        {
            ingredientParametersResult = ingredientParameters;
            return true;
        }

        return ingredientParameters.IngredientsInside.TryGetIngredientParameterForType(ingredientType, out ingredientParametersResult);
    }

    /// <summary>
    /// List.Remove removes just the first occurrence, using the element's equality. False also
    /// covers an empty list and an item not present.
    /// </summary>
    public static bool TryRemoveIngredientParameter(this List<IngredientParameters> ingredientsParameters, IngredientParameters ingredientParameters)
    {
        if (ingredientsParameters == null || ingredientsParameters.Count <= 0) return false;

        return ingredientsParameters.Remove(ingredientParameters);
    }


    /// <summary>
    /// Mirrors the single-node type search but matches UseType, with the same rule that a node
    /// without children never matches.
    /// </summary>
    public static bool TryGetIngredientParameterForUseType(this IngredientParameters ingredientParameters,
        IngredientUseType ingredientUseType, out IngredientParameters ingredientParametersResult)
    {
        ingredientParametersResult = null;
        if (ingredientParameters?.IngredientsInside is not { Count: > 0 }) return false;

        if (ingredientParameters.UseType == ingredientUseType)
        {
            ingredientParametersResult = ingredientParameters;
            return true;
        }

        return ingredientParameters.IngredientsInside.TryGetIngredientParameterForUseType(ingredientUseType,
            out ingredientParametersResult);
    }
    
    /// <summary>
    /// Checks top-level UseType first, then searches depth-first through entries that have
    /// children. The first hit wins.
    /// </summary>
    public static bool TryGetIngredientParameterForUseType(this List<IngredientParameters> ingredientParameters, 
        IngredientUseType ingredientUseType, out IngredientParameters ingredientParametersResult)
    {
        ingredientParametersResult = null;

        if (ingredientParameters == null || ingredientParameters.Count <= 0) return false;

        ingredientParametersResult = ingredientParameters.FirstOrDefault(parameters => parameters.UseType == ingredientUseType);
        if (ingredientParametersResult != null) return true;

        foreach (var ingredientParameter in ingredientParameters.Where(parameters => parameters.IngredientsInside is { Count: > 0 }))
        {
            if (!ingredientParameter.IngredientsInside.TryGetIngredientParameterForUseType(ingredientUseType, out ingredientParametersResult))
                continue;

            return true;
        }

        return ingredientParametersResult != null;
    }

    /// <summary>
    /// Returns false immediately for a null node or one without children, without checking
    /// anything.
    /// </summary>
    public static bool TryRemoveIngredientParametersForUseType(this IngredientParameters ingredientParameters, IngredientUseType ingredientUseType)
    {
        if (ingredientParameters?.IngredientsInside is not { Count: > 0 }) return false;

        // The matches are collected into a list first, so IngredientsInside is not changed while
        // it is still being enumerated.
        var ingredientParameterForUseType = ingredientParameters.IngredientsInside
            .Where(parameters => parameters.UseType == ingredientUseType)
            .ToList();
        if (ingredientParameterForUseType is { Count: > 0 })
        {
            // Assigns a new list rather than removing in place, so the old list object keeps its
            // items. Except also returns distinct elements, so duplicate children collapse to one.
            ingredientParameters.IngredientsInside = new ObservableList<IngredientParameters>(ingredientParameters.IngredientsInside
                .Except(ingredientParameterForUseType));
        }

        // Recurses into the remaining children so that matching grandchildren are removed as well.
        // Children without their own children simply return false here.
        foreach (var ingredientParameter in ingredientParameters.IngredientsInside)
        {
            ingredientParameter.TryRemoveIngredientParametersForUseType(ingredientUseType);
        }

        // UpdateAmount runs only after the whole subtree has been pruned.
        ingredientParameters.UpdateAmount();

        // Success means no node in the flattened tree still has the use type. It is not a report
        // of whether anything was removed.
        return ingredientParameters.GetAllIngredientParameters(false).All(ingredient => ingredient.UseType != ingredientUseType);
    }

    #endregion

    #region Get IngredientParameter/s with specific Parameter

    /// <summary>
    /// Only top-level entries are tested, and the stored parameter must be a Parameter&lt;T&gt; of
    /// exactly this T. The result list is never null, even when false is returned.
    /// </summary>
    public static bool GetIngredientParametersWithParameterType<T>(this List<IngredientParameters> ingredientsParameters,
        ParameterType parameterType, out List<IngredientParameters> result)
    {
        result = new List<IngredientParameters>();

        if (ingredientsParameters == null || ingredientsParameters.Count <= 0) return false;

        foreach (var ingredientParametersList in ingredientsParameters)
        {
            if (ingredientParametersList.TryGetParameter(parameterType, out Parameter<T> _))
                result.Add(ingredientParametersList);
        }

        return result.Count > 0;
    }

    /// <summary>
    /// Same filter as the list overload, but over the flattened node, using the default clone flag
    /// of GetAllIngredientParameters.
    /// </summary>
    public static bool GetIngredientParametersWithParameterType<T>(this IngredientParameters ingredientParameters,
        ParameterType parameterType, out List<IngredientParameters> result)
    {
        result = new List<IngredientParameters>();
        if (ingredientParameters == null) return false;

        var allIngredientParameters = ingredientParameters.GetAllIngredientParameters();
        if (allIngredientParameters == null || allIngredientParameters.Count <= 0) return false;

        foreach (var ingredientParametersList in allIngredientParameters)
        {
            if (ingredientParametersList.TryGetParameter(parameterType, out Parameter<T> _))
                result.Add(ingredientParametersList);
        }

        return result.Count > 0;
    }

    /// <summary>
    /// The clone flag is passed on to the flattening, so the caller chooses whether the matches
    /// come back as clones.
    /// </summary>
    public static bool GetIngredientParametersWithUseType(this IngredientParameters ingredientParameters, IngredientUseType ingredientUseType,
        out List<IngredientParameters> result, bool clone = true)
    {
        result = new List<IngredientParameters>();
        if (ingredientParameters == null) return false;

        var allIngredientParameters = ingredientParameters.GetAllIngredientParameters(clone);
        if (allIngredientParameters == null || allIngredientParameters.Count <= 0) return false;

        foreach (var ingredientParametersList in allIngredientParameters)
        {
            if (ingredientParametersList.UseType == ingredientUseType)
                result.Add(ingredientParametersList);
        }

        return result.Count > 0;
    }

    #endregion

    #region Compare Parameter Values

    /// <summary>
    /// Both nodes must carry the parameter. The values are compared with Equals on the returned
    /// objects, so their types must agree as well as their contents.
    /// </summary>
    public static bool AreParameterValuesEqual(ParameterType parameterType, IngredientParameters firstIngredientParameters, IngredientParameters secondIngredientParameters)
    {
        if (firstIngredientParameters == null) return false;
        if (secondIngredientParameters == null) return false;

        if (!firstIngredientParameters.TryGetParameter(parameterType, out var firstParameter)) return false;
        if (!secondIngredientParameters.TryGetParameter(parameterType, out var secondParameter)) return false;

        return firstParameter.GetValue().Equals(secondParameter.GetValue());
    }

    /// <summary>
    /// A null on either side gives false rather than an equality result.
    /// </summary>
    public static bool AreParameterValuesEqual(IParameter firstParameter, IParameter secondParameter)
    {
        if (firstParameter == null) return false;
        if (secondParameter == null) return false;

        return firstParameter.GetValue().Equals(secondParameter.GetValue());
    }

    /// <summary>
    /// Only the first entry that has the parameter is compared; later entries are ignored. For
    /// example, if entry one holds Dark and entry two holds Milk, comparing Milk returns false.
    /// </summary>
    public static bool TryCompareParameterValues<T>(this List<IngredientParameters> ingredientsParameters,
        ParameterType parameterType, T valueToCompare)
    {
        if (ingredientsParameters == null || ingredientsParameters.Count <= 0) return false;

        foreach (var ingredientParametersList in ingredientsParameters)
        {
            if (!ingredientParametersList.TryGetParameter(parameterType, out var parameterToCompare)) continue;

            // The static object.Equals also gives true when both values are null.
            return Equals(valueToCompare, parameterToCompare.GetValue());
        }

        return false;
    }

    /// <summary>
    /// Extension form of the node comparison. Missing nodes or parameters give false, which callers
    /// such as the chocolate check treat as a mismatch.
    /// </summary>
    public static bool TryCompareParameterValue(this IngredientParameters thisIngredientParameter, IngredientParameters otherIngredientParameter,
        ParameterType parameterType)
    {
        if (thisIngredientParameter == null) return false;
        if (otherIngredientParameter == null) return false;

        if (!thisIngredientParameter.TryGetParameter(parameterType, out var thisParameter)) return false;
        if (!otherIngredientParameter.TryGetParameter(parameterType, out var otherParameter)) return false;

        return thisParameter.GetValue().Equals(otherParameter.GetValue());
    }

    #endregion

    #region Get Parameter Value

    /// <summary>
    /// Returns the value from the first entry, in list order, that can supply it as T. Entries of a
    /// different parameter type are skipped.
    /// </summary>
    public static bool TryGetParameterValue<T>(this List<IngredientParameters> ingredientsParameters, ParameterType parameterType,
        out T parameterValue)
    {
        parameterValue = default;

        if (ingredientsParameters == null || ingredientsParameters.Count <= 0) return false;

        foreach (var ingredientParametersList in ingredientsParameters)
        {
            if (ingredientParametersList.TryGetParameterValue(parameterType, out parameterValue)) return true;
        }

        return false;
    }
    
    /// <summary>
    /// Compares a node's parameter against a plain value, returning false when the node or the
    /// parameter is missing.
    /// </summary>
    public static bool AreParameterValuesEqual<T>(this IngredientParameters ingredientParameters, ParameterType parameterType, T valueToCompare)
    {
        if (ingredientParameters == null) return false;

        if (ingredientParameters.TryGetParameter(parameterType, out var parameterToCompare))
        {
            return Equals(valueToCompare, parameterToCompare.GetValue());
        }
        
        return false;
    }
    #endregion

    /// <summary>
    /// Concatenates each entry's flattened list in order. The clone flag passes through unchanged,
    /// and an empty input gives an empty list, not null.
    /// </summary>
    public static List<IngredientParameters> GetAllIngredientParameters(this List<IngredientParameters> ingredientsParameters,
        bool clone = true)
    {
        List<IngredientParameters> allIngredientParameters = new();
        if (ingredientsParameters == null || ingredientsParameters.Count <= 0) return allIngredientParameters;

        foreach (var ingredientParametersList in ingredientsParameters)
        {
            allIngredientParameters.AddRange(ingredientParametersList.GetAllIngredientParameters(clone));
        }

        return allIngredientParameters;
    }
    

    #region Initialize

    /// <summary>
    /// Returns false only when the node or recipe manager is null; otherwise the steps always run
    /// and it returns true.
    /// </summary>
    public static bool Initialize(this IngredientParameters ingredientParameters, RecipeManager recipeManager, float temperature = 0f,
        bool keepMinMaxTemperature = false, bool calculateQuality = true)
    {
        if (ingredientParameters == null) return false;
        if (recipeManager == null) return false;

        // Transformations come from the recipe manager and are set before the temperature is
        // applied.
        ingredientParameters.SetTransformationsByTemperature(recipeManager);
        ingredientParameters.SetTemperature(temperature, keepMinMaxTemperature);

        // A node that is already Defective keeps that quality, because recalculation is skipped
        // for it.
        if (calculateQuality && ingredientParameters.Quality != IngredientQuality.Defective) 
            ingredientParameters.CalculateQualityBasedOnMainIngredientTypes(setNewQuality: true);

        return true;
    }

    #endregion

    /// <summary>
    /// A weighted random pick in which each entry's chance is proportional to its Amount.Value.
    /// </summary>
    public static bool TryGetRandomIngredient(this List<IngredientParameters> ingredientsParameters, out IngredientParameters randomIngredient)
    {
        randomIngredient = null;

        if (ingredientsParameters == null || ingredientsParameters.Count <= 0) return false;
        // A single entry is returned directly, without a random draw.
        if (ingredientsParameters.Count == 1)
        {
            randomIngredient = ingredientsParameters[0];
            return true;
        }

        var totalPortionSize = ingredientsParameters.Sum(ingredient => ingredient.Amount.Value);
        // The integer Random.Range excludes its upper bound. With amounts 2 and 3 the total is 5
        // and the draw is 0 to 4: 0 and 1 pick the first entry, 2 to 4 the second.
        var randomValue = UnityEngine.Random.Range(0, totalPortionSize);
        var cumulativeSum = 0;

        foreach (var ingredient in ingredientsParameters)
        {
            cumulativeSum += ingredient.Amount.Value;

            if (randomValue >= cumulativeSum) continue;
            randomIngredient = ingredient;
            return true;
        }

        // When every Amount is zero the draw is 0, no entry passes the test and the method returns
        // false.
        return false;
    }

    #region Comparers

    /// <summary>
    /// Always compares Type, Quality, UseType, Consistency and PhysicalForm. Amount, temperature,
    /// portion size and children are compared only when their flags ask for it.
    /// </summary>
    public static bool IsEqualTo(this IngredientParameters firstIngredientParameters, IngredientParameters secondIngredientParameters,
        bool checkAmount = false, bool checkTemperature = false, bool checkIngredientsInside = false, bool checkPortionSize = false)
    {
        if (firstIngredientParameters == null) return false;
        if (secondIngredientParameters == null) return false;

        if (firstIngredientParameters.Type != secondIngredientParameters.Type) return false;

        if (firstIngredientParameters.Quality != secondIngredientParameters.Quality) return false;
        if (firstIngredientParameters.UseType != secondIngredientParameters.UseType) return false;
        if (firstIngredientParameters.Consistency != secondIngredientParameters.Consistency) return false;
        if (firstIngredientParameters.PhysicalForm != secondIngredientParameters.PhysicalForm) return false;

        if (checkAmount && firstIngredientParameters.Amount.Value != secondIngredientParameters.Amount.Value) return false;
        // Temperatures are compared as exact float values.
        if (checkTemperature && firstIngredientParameters.Temperature.Value != secondIngredientParameters.Temperature.Value) return false;
        if (checkPortionSize && firstIngredientParameters.PortionSize != secondIngredientParameters.PortionSize) return false;

        if (!checkIngredientsInside) return true;

        // Each child of the first node must equal some child of the second, compared with the
        // default flags only. The second node may have extra children. A first node with null
        // children always passes this step.
        return firstIngredientParameters.IngredientsInside == null || firstIngredientParameters.IngredientsInside.All(
            ingredient => secondIngredientParameters.IngredientsInside != null && secondIngredientParameters.IngredientsInside.Any(
                secondIngredient => ingredient.IsEqualTo(secondIngredient)));
    }

    #endregion

    /// <summary>
    /// Merges the second ingredient's state into the first and changes only the first. Both nodes
    /// must be non-null.
    /// </summary>
    public static void CompareAndSetAccordingly(this IngredientParameters firstIngredient, IngredientParameters secondIngredient)
    {
        firstIngredient.SetLowestQuality(secondIngredient);

        // The weighted temperature reads the first node's Amount and the second node's
        // PortionSize.
        firstIngredient.SetAverageTemperature(secondIngredient);

        firstIngredient.SetLowestConsistency(secondIngredient);
        firstIngredient.SetLowestPhysicalForm(secondIngredient);

        // The chocolate state flags are reconciled only when at least one side is chocolate.
        if (firstIngredient.Type != IngredientType.Chocolate && secondIngredient.Type != IngredientType.Chocolate) return;

        firstIngredient.CheckParameter(secondIngredient, ParameterType.IsCrystallized);
        firstIngredient.CheckParameter(secondIngredient, ParameterType.IsTempered);
        firstIngredient.CheckParameter(secondIngredient, ParameterType.IsSuitableForFilling);
    }


    public static void CompareIngredientParametersAndSetToLowest<T>(this IngredientParameters firstIngredient,
        IngredientParameters secondIngredient, ParameterType parameterType) where T : Enum
    {
        // The method returns when the two values are already equal.
        if (firstIngredient.TryCompareParameterValue(secondIngredient, parameterType)) return;

        // One value is read from each ingredient, so the comparison below picks the lower one.
        if (!firstIngredient.TryGetParameterValue(parameterType, out T firstParameterResult)) return;
        if (!secondIngredient.TryGetParameterValue(parameterType, out T secondParameterResult)) return;

        // Enum CompareTo orders by underlying value, so the lower of the two is written back. For
        // example, values 1 and 3 store 1.
        firstIngredient.TrySetParameterValue(parameterType, firstParameterResult.CompareTo(secondParameterResult) < 0
            ? firstParameterResult
            : secondParameterResult);
    }


    /// <summary>
    /// Replaces the first node's temperature with the amount-weighted average, unless the two
    /// temperatures are already equal.
    /// </summary>
    private static void SetAverageTemperature(this IngredientParameters firstIngredient, IngredientParameters secondIngredient)
    {
        if (firstIngredient.Temperature.Value == secondIngredient.Temperature.Value) return;

        firstIngredient.Temperature.Value = CalculateWeightedAverageTemperature(firstIngredient, secondIngredient);
    }

    /// <summary>
    /// The lower underlying enum value wins, so a merge can lower quality but never raise it.
    /// </summary>
    private static void SetLowestQuality(this IngredientParameters firstIngredient, IngredientParameters secondIngredient)
    {
        if (firstIngredient.Quality == secondIngredient.Quality) return;

        firstIngredient.Quality = (int)firstIngredient.Quality < (int)secondIngredient.Quality ? firstIngredient.Quality : secondIngredient.Quality;
    }

    /// <summary>
    /// Uses the same lower-value-wins rule for Consistency.
    /// </summary>
    private static void SetLowestConsistency(this IngredientParameters firstIngredient, IngredientParameters secondIngredient)
    {
        if (firstIngredient.Consistency == secondIngredient.Consistency) return;

        firstIngredient.Consistency = (int)firstIngredient.Consistency < (int)secondIngredient.Consistency
            ? firstIngredient.Consistency
            : secondIngredient.Consistency;
    }

    /// <summary>
    /// Uses the same lower-value-wins rule for PhysicalForm.
    /// </summary>
    private static void SetLowestPhysicalForm(this IngredientParameters firstIngredient, IngredientParameters secondIngredient)
    {
        if (firstIngredient.PhysicalForm == secondIngredient.PhysicalForm) return;

        firstIngredient.PhysicalForm = (int)firstIngredient.PhysicalForm < (int)secondIngredient.PhysicalForm
            ? firstIngredient.PhysicalForm
            : secondIngredient.PhysicalForm;
    }

    /// <summary>
    /// Acts as a logical AND: a true flag on the first node turns false when the second node's flag
    /// is false. A false flag never becomes true. Missing values leave the node unchanged.
    /// </summary>
    private static void CheckParameter(this IngredientParameters firstIngredient, IngredientParameters secondIngredient, ParameterType parameterType)
    {
        if (!firstIngredient.TryGetParameterValue(parameterType, out bool firstIngredientParameter)) return;
        if (!secondIngredient.TryGetParameterValue(parameterType, out bool secondIngredientParameter)) return;

        if (firstIngredientParameter.Equals(secondIngredientParameter)) return;

        if (firstIngredientParameter)
        {
            firstIngredient.TrySetParameterValue(parameterType, false);
        }
    }

    /// <summary>
    /// Treats the first node's Amount as already including the second node's portion. It weights
    /// the first temperature by Amount minus PortionSize and the second by PortionSize.
    /// </summary>
    public static float CalculateWeightedAverageTemperature(IngredientParameters firstIngredient, IngredientParameters secondIngredient)
    {
        float sum = 0;
        float amount = 0;

        var amountOfFirstIngredient = firstIngredient.Amount.Value - secondIngredient.PortionSize;
        // Adds one unit per step. If Amount does not exceed PortionSize the loop is skipped and
        // only the second temperature counts.
        for (int i = 0; i < amountOfFirstIngredient; i++)
        {
            sum += firstIngredient.Temperature.Value;
            amount += 1;
        }

        sum += secondIngredient.Temperature.Value * secondIngredient.PortionSize;
        amount += secondIngredient.PortionSize;

        // Example: Amount 5 at 30 with a portion of 2 at 10 gives (3 × 30 + 2 × 10) / 5 = 22.
        return sum / amount;
    }

    /// <summary>
    /// A node without children returns its own Quality unchanged. Otherwise it flattens without
    /// cloning, so setting a new quality writes to the real nested nodes.
    /// </summary>
    public static IngredientQuality CalculateQualityBasedOnMainIngredientTypes(this IngredientParameters ingredientParameters,
        bool setNewQuality = false)
    {
        if (ingredientParameters == null) return IngredientQuality.Basic;

        if (ingredientParameters.IngredientsInside is not { Count: > 0 }) return ingredientParameters.Quality;

        var allIngredientParameters = ingredientParameters?.GetAllIngredientParameters(false);
        if (allIngredientParameters == null) return IngredientQuality.Basic;
        if (allIngredientParameters.Count <= 0) return ingredientParameters.Quality;

        var result = allIngredientParameters.CalculateQualityBasedOnMainIngredientTypes(setNewQuality);

        return result;
    }

    /// <summary>
    /// Calculates and sets the quality of all ingredients to the average based on the ingredients that can effect the quality.
    /// </summary>
    /// <param name="ingredientParametersList">The list of ingredient parameters.</param>
    /// <returns>The quality of the ingredients.</returns>
    public static IngredientQuality CalculateQualityBasedOnMainIngredientTypes(this List<IngredientParameters> ingredientParametersList, bool setNewQuality)
    {
        // Basic is the fallback for empty input and for lists that have no main ingredients.
        var newQuality = IngredientQuality.Basic;
        if (ingredientParametersList == null || ingredientParametersList.Count <= 0)
            return newQuality;


        #region Check For Lowest Quality Conditions

        // Any defective or waste entry makes every entry Defective, and the main-ingredient
        // averaging is skipped.
        if (ingredientParametersList.Any(ingredient =>
            ingredient.Quality is IngredientQuality.Defective || ingredient.UseType is IngredientUseType.Waste))
        {
            newQuality = IngredientQuality.Defective;

            if (!setNewQuality) return newQuality;

            foreach (var ingredientParameters in ingredientParametersList)
                ingredientParameters.Quality = newQuality;

            return newQuality;
        }

        #endregion


        #region Main Ingredients Quality Calculation

        // Main ingredients are chocolate plus anything used as filling or icing. Other entries do
        // not affect the result but are still overwritten below.
        var mainIngredientList = ingredientParametersList
            .Where(ingredient => ingredient.Type == IngredientType.Chocolate
                                 || ingredient.UseType == IngredientUseType.Filling || ingredient.UseType == IngredientUseType.Icing).ToList();

        // Without a main ingredient the result is Basic and no entry is changed, even when
        // setNewQuality is set.
        if (mainIngredientList is not { Count: > 0 }) return newQuality;

        var mainIngredient = mainIngredientList.FirstOrDefault(ingredient => ingredient.Type == IngredientType.Chocolate);

        // Unlike GetAverageQuality, this average is kept as a float so the cases below can choose
        // how to round it.
        var averageQuality = (float)mainIngredientList.Sum(ingredient => (int)ingredient.Quality) / mainIngredientList.Count;

        switch (mainIngredientList.Count)
        {
            case 1:
                // With one main ingredient its quality is used directly, because the average of
                // one value has no fraction to truncate.
                newQuality = (IngredientQuality)(int)averageQuality;
                break;

            // With two main ingredients, one of them chocolate, a fractional average rounds toward
            // the chocolate's quality. Chocolate 3 and filling 2 give 2.5, which becomes 3;
            // chocolate 2 and filling 3 give 2.
            case 2 when mainIngredient != null:
                newQuality = averageQuality % 1 == 0
                    ? (IngredientQuality)(int)averageQuality
                    : (IngredientQuality)((int)mainIngredient.Quality > averageQuality
                    ? Mathf.CeilToInt(averageQuality)
                    : Mathf.FloorToInt(averageQuality));
                break;

            default:
                // Covers two main ingredients without chocolate and three or more.
                // Mathf.RoundToInt sends .5 to the even integer, so 2.5 becomes 2. Qualities 2, 3
                // and 3 average 2.67 and give 3.
                newQuality = (IngredientQuality)Mathf.RoundToInt(averageQuality);
                break;
        }

        if (!setNewQuality) return newQuality;

        // Every entry in the list gets the new quality, including those that were not counted as
        // main ingredients.
        foreach (var ingredientParameters in ingredientParametersList)
            ingredientParameters.Quality = newQuality;

        return newQuality;

        #endregion
    }
}
