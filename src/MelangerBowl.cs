/*
 * Holds the ingredients of a melanger and turns them into a recipe result. A preview of the recipe
 * that the contents and the machine's power level, consistency and temperature would yield is kept
 * in _availableRecipe. CheckForAvailableTransformation recomputes that preview when filling or
 * pouring stops, on initialization and when the registered melanger fires a settings event.
 * Transform first gives every ingredient the machine's temperature and consistency, then calls the
 * applying TryGetRecipe overload. That overload asks the recipe manager through the querying
 * overload and, given a result, replaces all contents with one new ingredient. RegisterMelanger
 * must run with a non-null melanger before Transform, which reads it without a null check.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LogType = UnityEngine.LogType;

public class MelangerBowl : IngredientContainer, ITransformable, IUnlockable
{
    public ShowAdditionalInfo AdditionalInfo { get; set; }
    public bool IsUnlocked { get; set; }
    /// <summary>
    /// True only when the preview holds a usable result. The preview can hold an unusable mass or
    /// waste recipe, because the querying TryGetRecipe leaves the manager's result in its out
    /// parameter even when it returns false, so these type checks are needed.
    /// </summary>
    public bool IsValidRecipeAvailable => _availableRecipe != null &&
                                          _availableRecipe.Type != IngredientType.UnusableMass && _availableRecipe.UseType != IngredientUseType.Waste;
    public ClampedValue Progress { get; set; } = new ClampedValue(0, 100, 0);

    private Melanger _melanger;
    private IngredientParameters _availableRecipe;
    private HashSet<FailureReason> _transformationFailureReasons;
    private bool _canBeTransformed;

    /// <summary>
    /// Judged from the contents alone: false when there are no ingredients or every one is waste,
    /// so one waste and one basic ingredient gives true.
    /// </summary>
    public bool CanBeTransformed
    {
        get
        {
            if (IngredientsParameters == null || IngredientsParameters.Count <= 0)
            {
                return false;
            }

            if (IngredientsParameters.All(ingredient =>
                    ingredient.UseType == IngredientUseType.Waste))
            {
                return false;
            }

            return true;
        }
        set => _canBeTransformed = value;
    }

    /// <summary>
    /// Links the bowl to its machine: Progress is taken from the melanger, and each of its three
    /// settings events triggers a preview refresh, so the matching-recipe row follows the player's
    /// adjustments. A null melanger only logs a warning, and the querying TryGetRecipe then falls
    /// back to default settings.
    /// </summary>
    public void RegisterMelanger(Melanger melanger)
    {
        _melanger = melanger;

        if (_melanger == null)
        {
            Debug.LogWarning($"Melanger is not set in {this}");
            return;
        }

        Progress = _melanger.Progress;

        _melanger.OnPowerLevelStatusChanged += powerLevelStatus =>
        {
            CheckForAvailableTransformation(out _availableRecipe, out _transformationFailureReasons, out _, true);
        };

        _melanger.OnConsistencySet += consistency =>
        {
            CheckForAvailableTransformation(out _availableRecipe, out _transformationFailureReasons, out _, true);
        };

        _melanger.OnTemperatureSet += temperature =>
        {
            CheckForAvailableTransformation(out _availableRecipe, out _transformationFailureReasons, out _, true);
        };

        // The preview made before the melanger was known is made again with its settings.
        CheckForAvailableTransformation(out _availableRecipe, out _transformationFailureReasons, out _, true);
    }

    /// <summary>
    /// Computes the preview without notifications, with failure ignored and with consistency and
    /// temperature judged against the machine's current settings. Callers keep the out recipe; the
    /// bool is true only for a usable result. No recipe manager or no contents leave the recipe
    /// null, and any unusable mass or waste inside makes it the manager's DefaultRecipe.
    /// </summary>
    private bool CheckForAvailableTransformation(out IngredientParameters recipeResult, out HashSet<FailureReason> failureReasons,
        out bool transferToIngredientsInside, bool checkPowerLevel = true)
    {
        failureReasons = new HashSet<FailureReason>();
        transferToIngredientsInside = true;
        recipeResult = null;

        if (_recipeManager == null)
        {
            return false;
        }

        if (IngredientsParameters is not { Count: > 0 })
        {
            return false;
        }

        if (IngredientsParameters.Any(ingredient =>
                ingredient.Type == IngredientType.UnusableMass || ingredient.UseType == IngredientUseType.Waste))
        {
            recipeResult = _recipeManager.DefaultRecipe;
            return false;
        }

        // A single ingredient gets one lookup that counts every ingredient.
        if (IngredientsParameters is { Count: 1 })
        {
            if (!TryGetRecipe(out recipeResult, out failureReasons, out transferToIngredientsInside, 
                        true, showNotifications: false, checkOnlyBaseIngredients: false, checkConsistency: true,
                        checkTemperature: true, checkPowerLevel: checkPowerLevel, 
                        checkUsingMachineSettings: true))
            {
                return false;
            }
        }
        else
        {
            // With several ingredients the base-ingredients-only lookup runs only when the full
            // lookup fails, because of the &&, and its outputs then overwrite those of the first
            // attempt.
            if (!TryGetRecipe(out recipeResult, out failureReasons, out transferToIngredientsInside, 
                        true, showNotifications: false, checkOnlyBaseIngredients: false, checkConsistency: true, 
                        checkTemperature: true, checkPowerLevel: checkPowerLevel, 
                        checkUsingMachineSettings: true) && 
                !TryGetRecipe(out recipeResult, out failureReasons, out transferToIngredientsInside, 
                        true, showNotifications: false, checkOnlyBaseIngredients: true, checkConsistency: true, 
                        checkTemperature: true, checkPowerLevel: checkPowerLevel, 
                        checkUsingMachineSettings: true))
            {
                return false;
            }
        }

        return recipeResult != null && recipeResult.Type != IngredientType.UnusableMass && recipeResult.UseType != IngredientUseType.Waste;
    }

    /// <summary>
    /// Runs one melanger cycle on the contents. The failed flag picks which melanger check decides
    /// the outcome: power level when true, technical status otherwise. Either check yields
    /// hasFailed plus the two values that skew the temperature. With no recipe manager or no
    /// ingredient nothing changes.
    /// </summary>
    public void Transform(bool failed = false)
    {
        if(_recipeManager==null)
        {
            return;
        }

        if (IngredientsParameters is not { Count: > 0 })
        {
            return;
        }

        bool hasFailed = failed ? _melanger.CheckIfShouldFailDueToPowerLevel(out int percentageModificationTemperature, out int temperatureDifferenceMultiplier) 
            : _melanger.CheckIfShouldFailDueToTechnicalStatus(out percentageModificationTemperature, out temperatureDifferenceMultiplier);

        foreach (var ingredient in IngredientsParameters)
        {
            float machineTemperature = _melanger.GetTemperature(log: true);

            // On failure the machine temperature is offset by the share from
            // Utilities.GetValueFromPercentage times the multiplier; if that share is 4 for a
            // 40-degree machine and the multiplier is -1, the ingredient gets 36.
            ingredient.SetTemperature(hasFailed
                ? machineTemperature + Utilities.GetValueFromPercentage(machineTemperature, percentageModificationTemperature) * temperatureDifferenceMultiplier
                : machineTemperature, keepMinMaxTemperature: false);

            Consistency machineConsistency = _melanger.GetConsistency(log: true);

            // Consistency only moves up: an ingredient already above the machine's setting keeps
            // its own.
            ingredient.Consistency =
                machineConsistency <= ingredient.Consistency ? ingredient.Consistency : machineConsistency;
        }

        bool isTransformationHandled = false;

        // Count is at least 1 here, so this branch means exactly one ingredient. If no recipe
        // applies, only temperature regulation starts, and the method returns before the logging
        // and the preview refresh at its end.
        if (IngredientsParameters is { Count: <= 1 })
        {
            if (IngredientsParameters.Count == 1)
            {
                if (!TryGetRecipe(shouldFail: hasFailed, showNotifications: true))
                {
                    StartRegulatingTemperature();
                    return;
                }

                isTransformationHandled = true;
            }
        }
        else
        {
            // When several ingredients include a chocolate, this branch counts as handled even if
            // nothing matches, so the fallback lookup below is skipped.
            if (IngredientUtilities.TryGetIngredientParameterForType(IngredientsParameters,
                    IngredientType.Chocolate, out IngredientParameters chocolateParameters))
            {
                isTransformationHandled = true;

                if (!TryGetRecipe(shouldFail: hasFailed, showNotifications: true))
                {
                    var ingredientsToAdd = IngredientsParameters;

                    // Each additive is recorded inside the chocolate and removed, and i steps back
                    // so the element shifted into the freed slot is not skipped. Each non-additive
                    // triggers another recipe attempt; a success replaces the whole contents, so
                    // the loop has to stop at once.
                    for (int i = 0; i < ingredientsToAdd.Count; i++)
                    {
                        if (ingredientsToAdd[i] != chocolateParameters)
                        {
                            if (ingredientsToAdd[i].UseType == IngredientUseType.Additive)
                            {
                                chocolateParameters.AddToIngredientsInside(ingredientsToAdd[i]);

                                IngredientsParameters.RemoveAt(i);
                                i--;
                            }
                            else
                            {
                                if (TryGetRecipe(shouldFail: hasFailed))
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Reached with several ingredients and no chocolate among them. The applying TryGetRecipe
        // returns true for unusable mass when failure is not ignored, so false here means the
        // manager gave no result at all.
        if (!isTransformationHandled && TryGetRecipe(shouldFail: hasFailed, showNotifications: true) == false)
        {
            // The base-ingredient retry runs only if every basic ingredient is at least
            // DefaultTemperature; with no basic ingredients All yields true and the retry runs
            // too.
            if (IngredientsParameters.Where(ingredient => ingredient.UseType == IngredientUseType.BasicIngredient)
                .Select(ingredient => ingredient.Temperature.Value).All(temperature => temperature >= DefaultTemperature))
            {
                TryGetRecipe(shouldFail: hasFailed, ignoreFailure: false, checkOnlyBaseIngredients: true, showNotifications: true);
            }
        }

        foreach (var ingredient in IngredientsParameters)
        {
            Logger?.Log(LogType.Log, "Melanger Bowl", this, $"{ingredient.Type} changed consistency on {ingredient.Consistency}");
        }

        // The preview is refreshed last, once contents and temperatures have changed.
        StartRegulatingTemperature();

        CheckForAvailableTransformation(out _availableRecipe, out _transformationFailureReasons, out _, true);
    }

    /// <summary>
    /// Only asks the recipe manager and leaves the contents alone. Machine consistency and
    /// temperature are passed only when checkUsingMachineSettings is set, otherwise
    /// Consistency.Unlimited and -1. The out recipe keeps the manager's result even when false is
    /// returned for unusable mass or waste, and callers rely on that.
    /// </summary>
    private bool TryGetRecipe(out IngredientParameters recipeResult, out HashSet<FailureReason> failureReasons,
        out bool transferToIngredientsInside,
        bool ignoreFailure = false, bool showNotifications = false,
        bool checkOnlyBaseIngredients = false, bool checkConsistency = true, bool checkTemperature = true, bool checkPowerLevel = true, 
        bool checkUsingMachineSettings = false)
    {
        recipeResult = null;
        failureReasons = new HashSet<FailureReason>();
        transferToIngredientsInside = true;

        if (_recipeManager == null)
        {
            return false;
        }

        if (IngredientsParameters is not { Count: > 0 })
        {
            return false;
        }

        // Without a melanger (before it registers) power level, consistency and temperature take
        // their defaults.
        PowerLevelStatus powerLevelStatus = _melanger != null ? _melanger.CurrentPowerLevelStatus : PowerLevelStatus.Optimal;
        Consistency machineConsistency = _melanger != null ? _melanger.GetConsistency(log: true) : Consistency.Unlimited;
        float machineTemperature = _melanger != null ? _melanger.GetTemperature(log: true) : -1f;

        if (!_recipeManager.TryGetRecipe(IngredientsParameters,
                out recipeResult, out failureReasons, out transferToIngredientsInside,
                powerLevelStatus,
                checkConsistency,
                showNotifications,
                checkOnlyBaseIngredients, checkPowerLevel,
                checkTemperature,
                true,
                true,
                checkUsingMachineSettings ? machineConsistency : Consistency.Unlimited,
                checkUsingMachineSettings ? machineTemperature : -1f))
        {
            return false;
        }

        if (recipeResult == null || 
            recipeResult.Type == IngredientType.UnusableMass || recipeResult.UseType == IngredientUseType.Waste)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Applies a recipe to the contents. The querying overload's return value is ignored; only its
    /// out recipe decides. An unusable mass or waste result returns false when ignoreFailure is
    /// set. Otherwise a popup is queued, and that result still replaces the contents and counts as
    /// success.
    /// </summary>
    private bool TryGetRecipe(bool shouldFail, bool ignoreFailure = false, bool checkOnlyBaseIngredients = false,
        bool showNotifications = false)
    {
        if (_recipeManager == null)
        {
            return false;
        }

        if (IngredientsParameters is not { Count: > 0 })
        {
            return false;
        }

        // Consistency is checked only once the melanger's consistency controller is unlocked.
        bool checkConsistency = _melanger != null && _melanger.IsConsistencyControllerUnlocked;

        TryGetRecipe(out IngredientParameters recipeResult, out HashSet<FailureReason> failureReasons, out bool transferToIngredientsInside, ignoreFailure,
            showNotifications, checkOnlyBaseIngredients, checkConsistency: checkConsistency);

        if (recipeResult == null)
        {
            return false;
        }

        if (recipeResult.Type == IngredientType.UnusableMass || recipeResult.UseType == IngredientUseType.Waste)
        {
            if (ignoreFailure)
            {
                return false;
            }
            else
            {
                if (_popUpManager != null)
                {
                    _popUpManager.AddPopUpToBlockingQueue(PopupType.UnusableMassCreated, checkUnique: false);
                }
            }
        }

        // The result takes the machine's temperature; _melanger is read here without a null check.
        recipeResult.SetTemperature(_melanger.GetTemperature(log: true), keepMinMaxTemperature: false);

        IngredientParameters ingredientParameters = new IngredientParameters(recipeResult);

        // Either the inputs are recorded inside the result, or the result's amount becomes their
        // total, so inputs of 200 and 300 give 500.
        if (transferToIngredientsInside)
        {
            ingredientParameters.AddToIngredientsInside(IngredientsParameters);
            ingredientParameters.UpdateAmount(-1);
        }
        else
        {
            ingredientParameters.Amount.Value = IngredientsParameters.Sum(ingredient => ingredient.Amount.Value);
        }

        // The preview described the old contents, so it is dropped; Transform recomputes it at its
        // end.
        _availableRecipe = null;

        ingredientParameters.Quality = IngredientUtilities.GetAverageQuality(IngredientsParameters);

        // Quality starts as the average of the inputs, then moves one step: down on failure unless
        // already Defective, up when power level exceeds 3 unless already Gourmet.
        if (shouldFail && ingredientParameters.Quality > IngredientQuality.Defective)
        {
            ingredientParameters.Quality--;
        }
        else if (!shouldFail && _melanger != null && (int)_melanger.GetPowerLevel() > 3
                 && ingredientParameters.Quality < IngredientQuality.Gourmet)
        {
            ingredientParameters.Quality++;
        }

        ((ITransformable)this).ClearIngredients();
        // Clearing before the add leaves the result as the only content, and RefreshAmount after
        // the add makes Amount match it; shape updates stay off in between.
        UpdateContentShape = false;
        IngredientsParameters.Add(ingredientParameters);
        ((ITransformable)this).RefreshAmount();
        UpdateContentShape = true;

        _recipeManager.TryAddStat(ingredientParameters);

        Logger?.Log(LogType.Log, "Melanger Bowl", this, $"{transform.name} created {ingredientParameters.Type}");

        return true;
    }

    /// <summary>
    /// This hook and the two below rebuild the preview whenever the contents change or the bowl
    /// initializes.
    /// </summary>
    public override void AdditionalOperationsOnStopFilling()
    {
        CheckForAvailableTransformation(out _availableRecipe, out _transformationFailureReasons, out _, true);
    }

    public override void AdditionalOperationsOnStopPouring()
    {
        CheckForAvailableTransformation(out _availableRecipe, out _transformationFailureReasons, out _, true);
    }

    protected override void AdditionalOperationsOnInitialization()
    {
        CheckForAvailableTransformation(out _availableRecipe, out _transformationFailureReasons, out _, true);
    }

    /// <summary>
    /// Builds the info rows: an Empty row, or each ingredient's rows, with ToContent's second flag
    /// set only for a lone ingredient. Several ingredients add total weight, average temperature
    /// and the matching-recipe row. A single ingredient shows that row only when a valid preview
    /// exists, so it never shows No. Capacity appears when Amount is clamped.
    /// </summary>
    public override System.Collections.Generic.List<AdditionalInfoFieldContent> GetInfo()
    {
        var content = new System.Collections.Generic.List<AdditionalInfoFieldContent>();

        if (IngredientsParameters == null || IngredientsParameters.Count <= 0)
        {
            content.Add(new AdditionalInfoFieldContent(TranslationKeys.Empty, string.Empty));
        }
        else
        {
            foreach (var ingredientParameters in IngredientsParameters)
            {
                content.AddRange(
                    ingredientParameters.ToContent(false, IngredientsParameters.Count == 1, _parameterColor));
            }

            if (IngredientsParameters.Count > 1)
            {
                content.Add(new AdditionalInfoFieldContent(TranslationKeys.IngredientsTotalWeight,
                    TextFormater.FormatWeight(Amount.Value, round: true), _parameterColor));
                content.Add(new AdditionalInfoFieldContent(TranslationKeys.IngredientsTemperature,
                    TextFormater.FormatTemperature(IngredientUtilities.GetAverageTemperature(IngredientsParameters), round: true),
                    _parameterColor));
            }

            if (IngredientsParameters?.Count > 1 || IsValidRecipeAvailable)
            {
                content.Add(new AdditionalInfoFieldContent(TranslationKeys.MatchingRecipeFound,
                    IsValidRecipeAvailable ? TranslationKeys.Yes : TranslationKeys.No, _parameterColor,
                    IsValidRecipeAvailable ? _successColor : _errorColor));
            }
        }

        if (Amount.IsClamped)
        {
            content.Add(new AdditionalInfoFieldContent(TranslationKeys.Capacity,
                TextFormater.FormatWeight(Amount.Max, round: true), _parameterColor));
        }

        return content;
    }

    /// <summary>
    /// Adds IsWorking to the base reasons while the melanger runs, logs each reason, and allows
    /// interaction only when none are left.
    /// </summary>
    public override bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null,
        ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        base.CanBeInteractedWith(out failureReasons, caller, itemInHand, itemInInteraction);

        if (_melanger != null && _melanger.IsWorking)
        {
            failureReasons.Add(FailureReason.IsWorking);
        }

        if (failureReasons.Count > 0)
        {
            foreach (var failureReason in failureReasons)
            {
                Logger?.Log(LogType.Warning, "Ingredient Container", this,
                    $"{transform.name} can't be interacted with because: {failureReason}");
            }
        }

        return failureReasons.Count == 0;
    }
}
