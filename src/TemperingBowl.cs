/*
 * Holds the tempering machine's ingredients and applies the result of a finished run to them. The
 * machine registers itself here from its Start. That hands over its Progress and lets later calls
 * read the machine's temperature. Transform is then called by the machine's work coroutine when a
 * run ends after reaching its full duration. It writes the machine temperature into every
 * ingredient, offset when a failure is rolled, then crystallizes and tempers each chocolate whose
 * temperature lies in its recipe range, and may mark it suitable for filling and shift its
 * quality. The class also blocks interaction while the machine runs and accepts only all-chocolate
 * pours.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TemperingBowl : IngredientContainer, ITransformable
{
    [ServiceLocatorComponent]
    private NotificationsSystem _notificationsSystem;
    /// <summary>
    /// Controller for pouring ingredients
    /// </summary>
    [SerializeField]
    private PouringController _temperingPouringController;
    /// <summary>
    /// Set only through RegisterTemperingMachine. Transform and the temperature helpers call it
    /// directly, so registration has to happen before the first Transform.
    /// </summary>
    private TemperingMachine _temperingMachine;
    private bool _canBeTransformed;
    public bool CanBeTransformed
    {
        // Reports false for a missing or empty ingredient list, or for one holding only waste; a
        // single non-waste ingredient makes it true.
        get
        {
            if (IngredientsParameters == null || IngredientsParameters.Count <= 0)
                return false;

            if (IngredientsParameters.All(ingredient => ingredient.UseType == IngredientUseType.Waste))
                return false;

            return true;
        }

        set => _canBeTransformed = value;
    }
    public ShowAdditionalInfo AdditionalInfo { get; set; }
    public ClampedValue Progress { get; set; }

    /// <summary>
    /// Called from TemperingMachine.Start. The field is assigned before the null check, so passing
    /// null clears any earlier registration, logs a warning and leaves Progress as it was;
    /// otherwise Progress is taken from the machine.
    /// </summary>
    public void RegisterTemperingMachine(TemperingMachine temperingMachine)
    {
        _temperingMachine = temperingMachine;

        if (temperingMachine == null)
        {
            Debug.LogWarning($"tempering Machine is not set in {this}");
            Logger?.Log(LogType.Warning, "Tempering Machine Bowl", this, $"Tempering Machine is is not set in ({transform.name})");
            return;
        }

        Progress = _temperingMachine.Progress;
    }

    /// <summary>
    /// The failed flag chooses which machine check sets shouldFail and the percentage and sign
    /// offsets: the power-level check when true, the technical-status check otherwise. The machine
    /// passes its own power-level failure result as this flag.
    /// </summary>
    public void Transform(bool failed = false)
    {
        bool shouldFail = false;
        int percentageModifier = 0;
        int signModifier = 0;

        if (failed)
            shouldFail = _temperingMachine.CheckIfShouldFailDueToPowerLevel(out percentageModifier, out signModifier);
        else
            shouldFail = _temperingMachine.CheckIfShouldFailDueToTechnicalStatus(out percentageModifier, out signModifier);

        // Nothing is written without a recipe manager or ingredients, although the failure check
        // above has already run.
        if (_recipeManager == null)
            return;

        if (IngredientsParameters == null || IngredientsParameters.Count <= 0)
            return;

        // Every ingredient, chocolate or not, first takes the machine temperature, shifted when
        // shouldFail is set.
        foreach (var ingredient in IngredientsParameters)
            SetTemperature(ingredient, shouldFail, percentageModifier, signModifier);

        // A failed run stops after the temperature write: no chocolate is crystallized or
        // tempered, and regulation starts right away.
        if (failed)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.TemperingProcessFailed, NotificationType.Warning);
            Logger?.Log(LogType.Log, "Tempering Machine Bowl", this, $"Tempering process failed");
            StartRegulatingTemperature();
            return;
        }

        if (IngredientsParameters.All(ingredient => ingredient.Type != IngredientType.Chocolate))
        {
            StartRegulatingTemperature();
            return;
        }

        var chocolates = IngredientsParameters.Where(ingredient => ingredient.Type == IngredientType.Chocolate).ToList();
        if (chocolates == null || chocolates.Count <= 0) return;
        foreach (var chocolate in chocolates)
        {
            // Chocolates without a usable type, a matching recipe entry or a successful
            // crystallize-and-temper are skipped silently and keep only the temperature set above.
            if (!chocolate.TryGetParameterValue(ParameterType.ChocolateType, out ChocolateType chocolateType)) continue;
            if (chocolateType == ChocolateType.None) continue;
            if (!_recipeManager.TryGetChocolateForChocolateType(chocolateType, out var ingredientChocolate)) continue;
            if (!TryCrystallizeAndTemperChocolate(chocolate, ingredientChocolate)) continue;
            
            // Crystallizing and tempering leave the chocolate at the lower bound of the tempering
            // range, so the machine temperature, with any failure offset, is written again here.
            SetTemperature(chocolate, shouldFail, percentageModifier, signModifier);
            Logger?.Log(LogType.Log, "Tempering Machine Bowl", this, $"Chocolate of type {chocolateType} is crystallized and tempered");

            if (_temperingMachine == null) continue;
            if (!_temperingMachine.IsPowerLevelControllerUnlocked) continue;
            // Filling suitability and the quality change need the power-level controller unlocked
            // and a power status above the one matching the Yellow barometer sector.
            if (_temperingMachine.CurrentPowerLevelStatus <= (PowerLevelStatus)BarometerSectorType.Yellow) continue;
            chocolate.TrySetParameterValue(ParameterType.IsSuitableForFilling, true);
            Logger?.Log(LogType.Log, "Tempering Machine Bowl", this, $"Chocolate of type {chocolateType} is suitable for filling");

            // Quality moves by the power status's integer value minus 3, clamped between 0 and the
            // count of quality values minus one. For example, quality 2 with a status worth 5
            // becomes 4, and with a status worth 4 it becomes 3, unless either exceeds the top
            // index.
            chocolate.Quality =
                (IngredientQuality)Mathf.Clamp((int)chocolate.Quality +
                                   ((int)_temperingMachine.CurrentPowerLevelStatus - 3), 0,
                    System.Enum.GetValues(typeof(IngredientQuality)).Length - 1);
            Logger?.Log(LogType.Log, "Tempering Machine Bowl", this, $"Chocolate of type {chocolateType} quality is set to: {chocolate.Quality}");
        }

        // Every path past the early returns ends by starting temperature regulation.
        StartRegulatingTemperature();
    }

    /// <summary>
    /// Checks the type, and that the machine temperature lies inside the recipe's tempering range
    /// with both bounds included. It then crystallizes and tempers in that order. With a range of
    /// (31, 32), a temperature of 31.5 passes and 33 is rejected with an error log.
    /// </summary>
    private bool TryCrystallizeAndTemperChocolate(IngredientParameters chocolate, IngredientChocolate ingredientChocolate)
    {
        if (chocolate == null || chocolate.Type != IngredientType.Chocolate)
        {
            Logger?.Log(LogType.Error, "Tempering Machine Bowl", this, $"Ingredient is not of type {IngredientType.Chocolate}");
            return false;
        }

        if (!chocolate.TryGetParameterValue(ParameterType.ChocolateType, out ChocolateType chocolateType))
        {
            Logger?.Log(LogType.Error, "Tempering Machine Bowl", this, $"Failed to get parameter ChocolateType for: {chocolate.Type}");
            return false;
        }
        
        if (chocolateType == ChocolateType.None)
        {
            Logger?.Log(LogType.Error, "Tempering Machine Bowl", this, $"ChocolateType is None for: {chocolate.Type}");
            return false;
        }

        if (_temperingMachine.GetTemperature() < ingredientChocolate.TemperingTemperature.Item1 || _temperingMachine.GetTemperature() > ingredientChocolate.TemperingTemperature.Item2)
        {
            Logger?.Log(LogType.Error, "Tempering Machine Bowl", this, $"Temperature is not in range for: {chocolate.Type}");
            return false;
        }
        
        if (!TryCrystallizeChocolate(chocolate, ingredientChocolate.CrystallizationTemperature)) return false;
        if (!TryTemperChocolate(chocolate, ingredientChocolate.TemperingTemperature)) return false;
        return true;
    }

    /// <summary>
    /// Sets the chocolate to the lower crystallization bound. It reports success if the chocolate
    /// is already crystallized or if the IsCrystallized flag can be set. It returns false only for
    /// a non-chocolate or when setting the flag fails.
    /// </summary>
    private bool TryCrystallizeChocolate(IngredientParameters chocolate, (float, float) temperature)
    {
        if (chocolate == null || chocolate.Type != IngredientType.Chocolate)
        {
            Logger?.Log(LogType.Error, "Tempering Machine Bowl", this, $"Ingredient is not of type {IngredientType.Chocolate}");
            return false; 
        }

        chocolate.SetTemperature(temperature.Item1);
        
        if (chocolate.TryGetParameterValue(ParameterType.IsCrystallized, out bool isCrystallized) &&
            isCrystallized)
        {
            Logger?.Log(LogType.Warning, "Tempering Machine Bowl", this, $"Chocolate successfully Crystallized for: {chocolate.Type}");
            return true;
        }

        if (!chocolate.TrySetParameterValue(ParameterType.IsCrystallized, true))
        {
            Logger?.Log(LogType.Error, "Tempering Machine Bowl", this, $"Failed to set parameter IsCrystallized for: {chocolate.Type}");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Needs IsCrystallized already true, so it must follow TryCrystallizeChocolate. It sets the
    /// lower tempering bound as the temperature, then marks IsTempered the same way crystallizing
    /// marks its flag.
    /// </summary>
    private bool TryTemperChocolate(IngredientParameters chocolate, (float, float) temperature)
    {
        if (chocolate == null || chocolate.Type != IngredientType.Chocolate)
        {
            Logger?.Log(LogType.Error, "Tempering Machine Bowl", this, $"Ingredient is not of type {IngredientType.Chocolate}");
            return false; 
        }

        if (!chocolate.TryGetParameterValue(ParameterType.IsCrystallized, out bool isCrystallized) || !isCrystallized)
        {
            Logger?.Log(LogType.Error, "Tempering Machine Bowl", this, $"Chocolate is not crystallized for: {chocolate.Type}");
            return false;
        }
        
        chocolate.SetTemperature(temperature.Item1);
        
        if (chocolate.TryGetParameterValue(ParameterType.IsTempered, out bool isTempered) && isTempered)
        {
            Logger?.Log(LogType.Warning, "Tempering Machine Bowl", this, $"Chocolate successfully Tempered for: {chocolate.Type}");
            return true;
        }

        if (!chocolate.TrySetParameterValue(ParameterType.IsTempered, true))
        {
            Logger?.Log(LogType.Error, "Tempering Machine Bowl", this, $"Failed to set parameter IsTempered for: {chocolate.Type}");
            return false; 
        }
        
        return true;
    }

    /// <summary>
    /// Writes the machine temperature into one ingredient. On failure, the offset from
    /// Utilities.GetValueFromPercentage for the temperature and percentage is added, multiplied by
    /// the sign modifier. At 40 degrees with an offset of 4, a sign of -1 gives 36 and a sign of 1
    /// gives 44.
    /// </summary>
    private void SetTemperature(IngredientParameters ingredientParameters, bool shouldFail, float percentageModifier, int signModifier)
    {
        if (shouldFail)
            Logger?.Log(LogType.Warning, "Tempering Machine Bowl", this, $"Setting temperature of {ingredientParameters.Type} to fail with {percentageModifier}%");

        if (ingredientParameters == null)
        {
            Logger?.Log(LogType.Error, "Tempering Machine Bowl", this, $"IngredientParameters is null in {transform.name}");
            return;
        }

        float temperature = _temperingMachine.GetTemperature();

        float temp = shouldFail ? temperature + Utilities.GetValueFromPercentage(temperature, percentageModifier) * signModifier : temperature;
        ingredientParameters.SetTemperature(temp);
        Logger?.Log(LogType.Log, "Tempering Machine Bowl", this, $"Temperature of {ingredientParameters.Type} is set to: {temp}");
    }

    /// <summary>
    /// An empty bowl yields a single Empty entry. A lone ingredient builds its content with the
    /// second ToContent flag set. With several ingredients, each lists itself with that flag
    /// cleared, followed by totals for weight and average temperature. A capacity line is added
    /// whenever Amount is clamped.
    /// </summary>
    public override List<AdditionalInfoFieldContent> GetInfo()
    {
        var info = new List<AdditionalInfoFieldContent>();

        if(IngredientsParameters == null || IngredientsParameters.Count <= 0)
        {
            var emptyInfo = new AdditionalInfoFieldContent(TranslationKeys.Empty, string.Empty);
            info.Add(emptyInfo);
        }
        else
        {
            foreach(var ingredientParameters in IngredientsParameters)
                info.AddRange(ingredientParameters.ToContent(false, IngredientsParameters.Count == 1));

            if(IngredientsParameters.Count > 1)
            {
                var weightInfo = new AdditionalInfoFieldContent(
                    TranslationKeys.IngredientsTotalWeight, 
                    TextFormater.FormatWeight(Amount.Value));
                var temperatureInfo = new AdditionalInfoFieldContent(
                    TranslationKeys.IngredientsTemperature, 
                    TextFormater.FormatTemperature(IngredientUtilities.GetAverageTemperature(IngredientsParameters), true));

                info.Add(weightInfo);
                info.Add(temperatureInfo);
            }
        }

        if(Amount.IsClamped)
        {
            var capacityInfo = new AdditionalInfoFieldContent(
                TranslationKeys.Capacity, 
                TextFormater.FormatWeight(Amount.Max), _parameterColor);

            info.Add(capacityInfo);
        }

        return info;
    }

    /// <summary>
    /// Starts from the base's failure reasons. It adds IsWorking while the machine runs, and
    /// IncorrectIngredients when the held pourable carries anything that is not chocolate. The
    /// base's return value is discarded; the result is true only when the collected set is empty.
    /// </summary>
    public override bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null, ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        base.CanBeInteractedWith(out failureReasons, caller, itemInHand, itemInInteraction);

        if (_temperingMachine != null && _temperingMachine.IsWorking)
            failureReasons.Add(FailureReason.IsWorking);

        if (itemInHand != null && 
            itemInHand.TryGetServiceLocatorComponent(out IPourable pourable))
        {
            if (pourable.IngredientsParameters.Any(ingredient => ingredient.Type != IngredientType.Chocolate)) 
                failureReasons.Add(FailureReason.IncorrectIngredients);
        }

        if (failureReasons.Count > 0)
            foreach (var reason in failureReasons)
                Logger?.Log(LogType.Warning, "Ingredient Container", this, $"{transform.name} can't be interacted with because: {reason}");

        return failureReasons.Count == 0;
    }
}
