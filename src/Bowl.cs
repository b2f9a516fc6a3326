/*
 * Holds a mix of ingredients and turns it into a single new ingredient through a recipe manager.
 * Two kinds of lookup work side by side. CheckForAvailableTransformation only looks ahead, caching
 * the match in _availableRecipe for IsValidRecipeAvailable and GetInfo. Transform calls the bool
 * overload of TryGetRecipe, which replaces the whole contents with the result. The look-ahead runs
 * after filling, pouring and initialization when _checkForAvailableTransformation is set, and
 * always at the end of Transform, so the cached match follows the contents; OnReady ends a cooking
 * cycle and UpdateProgress hands player stirring to the manual control routine.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Container for mixing chocolate mass with ingredients.
/// </summary>
public class Bowl : IngredientContainer, ITransformable, IControllableManually, IInteractable
{
    /// <summary>
    /// Used by UpdateProgress to warn the player when an empty bowl is stirred.
    /// </summary>
    [ServiceLocatorComponent(true, false)]
    protected NotificationsSystem _notificationsSystem;
    
    [field: SerializeField, Range(0.01f, 1f)] public float ObjectToFollowRadius { get; set; } = 0.15f;
    
    /// <summary>
    /// Reads the match cached by the last CheckForAvailableTransformation run, so it stays
    /// unchanged when the contents change until the next check runs.
    /// </summary>
    public bool IsValidRecipeAvailable => _availableRecipe != null && _availableRecipe.Type != IngredientType.UnusableMass &&
                                          _availableRecipe.UseType != IngredientUseType.Waste;
    
    
    /// <summary>
    /// Gates the look-ahead after filling, pouring and initialization, and the matching-recipe line
    /// in GetInfo; Transform runs its own closing check regardless of this flag.
    /// </summary>
    [SerializeField] protected bool _checkForAvailableTransformation;
    private bool _canBeTransformed;
    
    public bool CanBeTransformed
    {
        get
        {
            if (IngredientsParameters == null || IngredientsParameters.Count <= 0) return false;
            // True when at least one ingredient is not Waste, e.g. [Waste, Chocolate] gives true
            // and [Waste] gives false; the getter is computed from the contents on every read.
            return !IngredientsParameters.All(ingredient => ingredient.UseType == IngredientUseType.Waste);
        }
        set => _canBeTransformed = value;
    }
    public bool Notified { get; set; }
    
    /// <summary>
    /// Cached look-ahead result; null when the bowl was empty at the last check or right after the
    /// bool TryGetRecipe replaced the contents.
    /// </summary>
    protected IngredientParameters _availableRecipe;
    /// <summary>
    /// Filled together with _availableRecipe by each look-ahead; every lookup hands back a new set
    /// rather than adding to this one.
    /// </summary>
    protected HashSet<FailureReason> _transformationFailureReasons;
    
    public ClampedValue Progress { get; set; }
    
    public ShowAdditionalInfo AdditionalInfo { get; set; }

    public Transform AnimationTarget { get; set; }
    
    /// ControllableManually
    [field:SerializeField] public ManualController ManualController { get; set; }
    [field: SerializeField] public Vector2 RotationRange { get; set; }
    [field: SerializeField] public Transform ObjectToFollow { get; set; }
    [field: SerializeField] public Collider ManualControllerBounds { get; set; }
    public float ObjectToFollowAngle { get; set; }
    public ReferenceValue<float> TransformationTemperatureRange { get; set; }
    public Coroutine ControlObjectCoroutine { get; set; }
    public bool ControllableManuallyIsKinematicOnStart { get; set; }
    /// ControllableManually
    
    /// <summary>
    /// Initializes the bowl.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        
        // AdditionalInfo keeps its previous value when no ShowObjectInfo is present.
        if (ShowObjectInfo != null)
        {
            AdditionalInfo = ShowObjectInfo;
        }
    }
    
    /// <summary>
    /// Looks ahead without changing the contents: its lookups never show notifications and never
    /// check temperature, so the answer does not depend on the current heat.
    /// </summary>
    private bool CheckForAvailableTransformation(
        out IngredientParameters recipeResult, 
        out HashSet<FailureReason> failureReasons, 
        out bool transferToIngredientsInside, 
        bool checkPowerLevel
        )
    {
        failureReasons = new HashSet<FailureReason>();
        transferToIngredientsInside = true;
        recipeResult = null;
        // Without a recipe manager or ingredients the temperature range is cleared as well, since
        // no recipe applies.
        if (!_recipeManager || IngredientsParameters == null || IngredientsParameters.Count <= 0)
        {
            TransformationTemperatureRange = null;
            return false;
        }
        
        // Any unusable mass or waste spoils the whole mix: the default recipe is reported as the
        // result and the method returns false without asking for a match.
        if (IngredientsParameters.Any(ingredient => ingredient.Type == IngredientType.UnusableMass || ingredient.UseType == IngredientUseType.Waste))
        {
            recipeResult = _recipeManager.DefaultRecipe;
            return false;
        }

        
        if (IngredientsParameters != null && IngredientsParameters.Count == 1)
        {
            // A single ingredient gets one lookup against all its parameters; a failure returns
            // false directly.
            if (!TryGetRecipe(out recipeResult, out failureReasons, out transferToIngredientsInside, ignoreFailure: true, showNotifications: false, checkConsistency: true, checkTemperature: false, checkPowerLevel: checkPowerLevel)) return false;
        }
        else if (!TryGetRecipe(out recipeResult, out failureReasons, out transferToIngredientsInside, ignoreFailure: true, showNotifications: false, checkConsistency: true, checkTemperature: false, checkPowerLevel: checkPowerLevel))
        {
            // A failed mix gets a second lookup restricted to basic ingredients, but only when
            // every basic ingredient is at or above DefaultTemperature; with DefaultTemperature
            // 20, basics at 25 and 30 are retried, one at 18 keeps the first result. With no basic
            // ingredients, All is true and the retry runs.
            if (IngredientsParameters
                .Where(ingredient => ingredient.UseType == IngredientUseType.BasicIngredient)
                .Select(ingredient => ingredient.Temperature.Value)
                .All(temperature => temperature >= DefaultTemperature))
            {
                TryGetRecipe(out recipeResult, out failureReasons, out transferToIngredientsInside, ignoreFailure: true, showNotifications: false, checkConsistency: true, checkOnlyBaseIngredients: true, checkTemperature: false, checkPowerLevel: checkPowerLevel);
            }
        }
            
        // Unusable mass and waste count as no match, though recipeResult still carries them to the
        // caller.
        return recipeResult != null && recipeResult.Type != IngredientType.UnusableMass && recipeResult.UseType != IngredientUseType.Waste;
    }
    
    /// <summary>
    /// Cooks the added ingredients.
    ///
    /// This creates the primary volume of chocolate to be processed downstream.
    /// </summary>
    public void Transform(bool failed = false)
    {
        // Nothing happens without a recipe manager or ingredients; temperature regulation and the
        // closing check are skipped too.
        if (!_recipeManager || IngredientsParameters == null || IngredientsParameters.Count <= 0) return;
        
        if (IngredientsParameters != null && IngredientsParameters.Count == 1)
        {
            // A lone ingredient is converted only on a full match including temperature and power;
            // a failed match leaves it as is and skips regulation and the closing check.
            if (!TryGetRecipe(true, false, true, true, true)) return;
        }
        else if (IngredientUtilities.TryGetIngredientParameterForType(IngredientsParameters, IngredientType.Chocolate, out var chocolateParameter))
        {
            // A mix containing chocolate first tries a full match that refuses unusable results.
            if (!TryGetRecipe(true))
            {
                // Otherwise additives are folded into the chocolate and removed, decrementing i so
                // the element sliding into the freed slot is not skipped. The first other
                // non-additive met triggers a lookup that accepts unusable results; any result
                // replaces the contents and ends the loop. Example: [Chocolate, Nuts (Additive),
                // Milk] becomes [Chocolate holding Nuts, Milk], and reaching Milk runs the lookup
                // on those two.
                for (int i = 0; i < IngredientsParameters.Count; i++)
                {
                    if (IngredientsParameters[i] != chocolateParameter)
                    {
                        if (IngredientsParameters[i].UseType == IngredientUseType.Additive)
                        {
                            chocolateParameter.AddToIngredientsInside(IngredientsParameters[i]);
                            IngredientsParameters.RemoveAt(i);

                            i--;
                        }
                        else if (TryGetRecipe())
                        {
                            break;
                        }
                    }
                }
            }
        }
        else if (!TryGetRecipe(true))
        {
            // Without chocolate, a failed strict match is retried on basic ingredients only, with
            // notifications on and unusable results accepted, so this lookup can turn the mix into
            // unusable mass and raise the popup.
            TryGetRecipe(false, true, true, true, true, true);
        }

        // Runs for every case that got this far, whether or not a recipe was applied.
        StartRegulatingTemperature();
        
        // Refreshes the cached match for the new contents, with power level checked.
        CheckForAvailableTransformation(out _availableRecipe, out _transformationFailureReasons, out _, true);
    }
    
    /// <summary>
    /// Tries to transform an array of ingredients into another one using the current recipe.
    /// </summary>
    /// <param name="recipeResult">The ingredient that was created from the current recipe.</param>
    /// <param name="failureReasons">All the reasons, why recipe could not be transformed.</param>
    /// <param name="transferToIngredientsInside">Whether the new ingredients are valid elementary ingredients and should be transfered to their ingredientsInside.</param>
    /// <param name="ignoreFailure">If all the constraints set for the current recipe are not satisfied, should ingredients be transformed into <see cref="RecipeManager.DefaultRecipe"/>.</param>
    /// <param name="showNotifications">Whether the notifications should appear, if the requirements for a valid transformation are not met.</param>
    /// <param name="checkOnlyBaseIngredients">Whether to check the recipes only for <see cref="IngredientUseType.BasicIngredient"/> as ingredient modifiers from object container should be ignored.</param>
    /// <param name="checkConsistency">Whether the current consistency of multiple ingredients should match their required consistency from the recipe.</param>
    /// <param name="checkTemperature">Whether the current temperature of multiple ingredients should match their required temperature from the recipe.</param>
    /// <param name="checkPowerLevel">Whether the machines checks enough power to keep processing.</param>
    /// <returns>True, if the transformation can occur. False, if it's not possible.</returns>
    private bool TryGetRecipe(
        out IngredientParameters recipeResult, 
        out HashSet<FailureReason> failureReasons, 
        out bool transferToIngredientsInside, 
        bool ignoreFailure = true,
        bool showNotifications = false,
        bool checkOnlyBaseIngredients = false,
        bool checkConsistency = true,
        bool checkTemperature = true,
        bool checkPowerLevel = false)
    {
        // The early return below hands back null, an empty set and true for the transfer flag.
        recipeResult = null;
        failureReasons = new HashSet<FailureReason>();
        transferToIngredientsInside = true;
        
        if (!_recipeManager || IngredientsParameters == null || IngredientsParameters.Count <= 0) return false;

        // The power level passed to the manager is always PowerLevelStatus.Optimal.
        if (!_recipeManager.TryGetRecipe(IngredientsParameters, out recipeResult, 
                out failureReasons,
                out transferToIngredientsInside, 
                PowerLevelStatus.Optimal,
                checkConsistency, 
                showNotifications,
                checkOnlyBaseIngredients,
                checkPowerLevel,
                checkTemperature)) return false;
        
        // A match producing unusable mass or waste counts as failure here, yet recipeResult still
        // reaches the caller.
        return recipeResult != null && recipeResult.Type != IngredientType.UnusableMass && recipeResult.UseType != IngredientUseType.Waste;
    }

    /// <summary>
    /// Applies a lookup: any result replaces the whole contents with one new ingredient. Returns
    /// false only when there is no result, or when an unusable result is refused because
    /// ignoreFailure is set.
    /// </summary>
    private bool TryGetRecipe(bool ignoreFailure = false, bool checkOnlyBaseIngredients = false, bool checkConsistency = true, bool checkTemperature = true, bool checkPowerLevel = true, bool showNotifications = false)
    {
        // The lookup's return value is not used; deciding on recipeResult lets an unusable result
        // reach the ignoreFailure test below.
        TryGetRecipe(out var recipeResult, out var failureReasons, out var transferToIngredientsInside, 
            ignoreFailure, 
            showNotifications, 
            checkOnlyBaseIngredients, 
            checkConsistency,
            checkTemperature,
            checkPowerLevel);
        
        if (recipeResult == null) return false;
        
        if (recipeResult.Type == IngredientType.UnusableMass || recipeResult.UseType == IngredientUseType.Waste)
        {
            // With ignoreFailure false the mix still becomes unusable mass, announced by a
            // blocking popup.
            if (ignoreFailure) return false;
            
            _popUpManager?.AddPopUpToBlockingQueue(PopupType.UnusableMassCreated);
        }
        
        // Temperature and quality are read from the old ingredients, so both must come before
        // ClearIngredients; the temperature is set on the recipe result before it is copied into
        // newIngredient.
        recipeResult.SetTemperature(IngredientUtilities.GetAverageTemperature(IngredientsParameters), false);
        var newIngredient = new IngredientParameters(recipeResult);
        
        // Held false while the contents are cleared and replaced, restored once the single new
        // ingredient is in place.
        UpdateContentShape = false;
        // Either the old ingredients are kept inside the new one, or their amounts are summed,
        // e.g. 200 and 50 give 250.
        if (transferToIngredientsInside)
        {
            newIngredient.AddToIngredientsInside(IngredientsParameters);
            newIngredient.UpdateAmount(-1);
        }
        else
        {
            newIngredient.Amount.Value = IngredientsParameters.Sum(ingredient => ingredient.Amount.Value);
        }

        // The cached match is dropped because the contents it described are gone.
        _availableRecipe = null;
        TransformationTemperatureRange = null;
        newIngredient.Quality = IngredientUtilities.GetAverageQuality(IngredientsParameters);
        
        ((ITransformable)this).ClearIngredients();
        // After this the bowl holds exactly one ingredient.
        IngredientsParameters.Add(newIngredient);
        ((ITransformable)this).RefreshAmount();
        UpdateContentShape = true;
        _recipeManager.TryAddStat(newIngredient);
        
        Logger?.Log(LogType.Log, "Bowl", this, $"{transform.name} created {newIngredient.Type}");
        
        return true;
    }
    
    /// <summary>
    /// Builds the info lines in order: an Empty line or one block per ingredient, total weight for
    /// mixes, average temperature, the matching-recipe line, then capacity.
    /// </summary>
    public override List<AdditionalInfoFieldContent> GetInfo()
    {
        List<AdditionalInfoFieldContent> result = new();

        if (IngredientsParameters == null || IngredientsParameters.Count <= 0)
        {
            result.Add(new AdditionalInfoFieldContent(TranslationKeys.Empty, string.Empty));
        }
        else
        {
            foreach (var ingredientParameter in IngredientsParameters)
            {
                result.AddRange(ingredientParameter.ToContent(parameterColor: _parameterColor));
            }

            if (IngredientsParameters.Count > 1)
            {
                result.Add(new AdditionalInfoFieldContent(TranslationKeys.IngredientsTotalWeight,
                    TextFormater.FormatWeight(Amount.Value),
                    _parameterColor));
            }

            var averageTemperature = IngredientUtilities.GetAverageTemperature(IngredientsParameters);
            result.Add(new AdditionalInfoFieldContent(
                TranslationKeys.IngredientsTemperature,
                TextFormater.FormatTemperature(averageTemperature),
                _parameterColor));
            
            // The recipe line appears for mixes of two or more, or for a single ingredient with a
            // cached valid match, showing Yes or No from IsValidRecipeAvailable.
            if (_checkForAvailableTransformation && (IngredientsParameters != null && IngredientsParameters.Count > 1 || IsValidRecipeAvailable))
            {
                result.Add(new AdditionalInfoFieldContent(
                    TranslationKeys.MatchingRecipeFound,
                    IsValidRecipeAvailable ? TranslationKeys.Yes : TranslationKeys.No,
                    valueColor: IsValidRecipeAvailable ? _successColor : _errorColor));
            }
        }

        // Capacity is shown whenever the amount is clamped, whether the bowl is empty or not.
        if (Amount.IsClamped)
        {
            result.Add(new AdditionalInfoFieldContent(TranslationKeys.Capacity,
                TextFormater.FormatWeight(Amount.Max),
                _parameterColor));
        }

        return result;
    }

    /// <summary>
    /// Called when the bowl has waited for the cooking to end.
    /// </summary>
    public virtual void OnReady()
    {
        // Bowls using the stir-and-keep-temperature mechanic skip the automatic transform;
        // progress resets to zero in both cases.
        if (this is not IHeatable heatable || !heatable.StirAndKeepTemperatureMechanic)
        {
            Transform();
        }
        
        Progress.Value = 0f;
    }
    
    /// <summary>
    /// Called when the player is direcly interacting with the bowl and stirring happens.
    /// </summary>
    public void UpdateProgress(ManualController manualController)
    {
        // The first controller passed in is adopted and kept.
        if (ManualController == null && manualController != null) ManualController = manualController;

        if (IngredientsParameters == null || IngredientsParameters.Count == 0)
        {
            // The empty-vessel warning is sent once; Notified is not reset here, so later empty
            // stirs stay silent.
            if (Notified) return;

            Notified = true;
            _notificationsSystem.SendSideNotification(TranslationKeys.EmptyVessel, NotificationType.Warning);
            
            return;
        }

        ((IControllableManually)this).Update();
    }

    public virtual void AdditionalOperationsOnStartUsing()
    {
        if (IngredientsParameters == null || IngredientsParameters.Count <= 0) return;
            
        // The ??= creates the temperature value only once; later calls keep the first instance,
        // and an empty bowl leaves it unset.
        AverageTemperature ??= new ReferenceValue<float>(IngredientUtilities.GetAverageTemperature(IngredientsParameters));
    }
    
    public void AdditionalOperationsDuringUpdate()
    {
        
    }
    
    public virtual void AdditionalOperationsOnStopUsing()
    {
        
    }
    
    private void ResetObjectToFollow()
    {
        // Without a running coroutine, angle and position stay as they are.
        if (ControlObjectCoroutine == null) return;
        
        ObjectToFollowAngle = 0f;
        ObjectToFollow.localPosition = Vector3.zero;
        StopCoroutine(ControlObjectCoroutine);
        // A null reference marks that no follow coroutine is running, which the guard above relies
        // on.
        ControlObjectCoroutine = null;
    }

    public override void AdditionalOperationsOnStopFilling()
    {
        // Runs the base handling first, then refreshes the cached match.
        base.AdditionalOperationsOnStopFilling();
        if (!_checkForAvailableTransformation) return;
        
        CheckForAvailableTransformation(out _availableRecipe, out _transformationFailureReasons, out var _, true);
    }

    public override void AdditionalOperationsOnStopPouring()
    {
        // Unlike the filling handler, no base method is called here.
        if (!_checkForAvailableTransformation) return;
        
        CheckForAvailableTransformation(out _availableRecipe, out _transformationFailureReasons, out _, true);
    }

    protected override void AdditionalOperationsOnInitialization()
    {
        if (!_checkForAvailableTransformation) return;
        
        CheckForAvailableTransformation(out _availableRecipe, out _transformationFailureReasons,  out _, true);
    }
   
}
