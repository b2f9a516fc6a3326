/*
 * A container in which manual grinding advances the consistency of the ingredients inside it.
 * Transform moves each ingredient's consistency one step, records stats, and restarts the mixing
 * particles. It then tries to turn the contents into a recipe result; when chocolate is among
 * several ingredients, additives are folded into the chocolate first. Particle and audio playback
 * are guarded by flags, so the pestle's per-frame play and stop calls only start or stop once.
 * GetInfo builds the lines shown in the info panel.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using I2.Loc;
using JetBrains.Annotations;
using UnityEngine;

public class Mortar : IngredientContainer, ITransformable, IControllableManually
{

    [SerializeField]
    private ActionStat _mortatStat;
    [SerializeField]
    private ParticleController _particleController;
    [SerializeField]
    private AudioPlayer _audioPlayer;
    [SerializeField]
    private AudioSource _audioSource;
    [SerializeField]
    private AudioStorage _audioStorageEmpty, _audioStorageFilled;
    /// <summary>
    /// Used by ManualController as its clamp limits when its range flag is set.
    /// </summary>
    [field: SerializeField]
    public Vector2 RotationRange { get; set; }

    private Vector3 _previousMousePosition;
    private bool _audioPlaying;
    private bool _particlesArePlayed;
    
    private bool _canBeTransformed;

    /// <summary>
    /// The getter is true only when the list is non-empty and at least one ingredient is not Waste.
    /// </summary>
    public bool CanBeTransformed
    {
        get
        {
            // A null list makes the lifted comparison null > 0, which is false, so null and empty
            // both return false.
            if (IngredientsParameters?.Count > 0 == false)
            {
                return false;
            }

            if (IngredientsParameters.All(ingredient => ingredient.UseType == IngredientUseType.Waste))
            {
                return false;
            }

            return true;
        }
        set => _canBeTransformed = value;
    }

    [field: ServiceLocatorComponentAttribute(true)]
    public NotificationsSystem NotificationsSystem { get; set; }
    public bool Notified { get; set; }
    
    [field: SerializeField]
    public ManualController ManualController { get; set; }
    public bool ControllableManuallyIsKinematicOnStart { get; set; }
    public ClampedValue Progress { get; set; }
    public ShowAdditionalInfo AdditionalInfo { get; set; }
    public Transform AnimationTarget { get; set; }
    public Transform ObjectToFollow { get; set; }
    public float ObjectToFollowAngle { get; set; }
    public float ObjectToFollowRadius { get; set; }
    public Coroutine ControlObjectCoroutine { get; set; }
    public Collider ManualControllerBounds { get; set; }
    
    
    protected override void Start()
    {
        base.Start();
        if (ManualController == null)
        {
            return;
        }

        // Start wires OnReady to the controller's Value reaching its maximum. Without a
        // ManualController, neither this nor AdditionalInfo is set.
        ManualController.Value.OnReachedMaxValue += ((ITransformable)this).OnReady;

        if (ShowObjectInfo != null)
        {
            AdditionalInfo = ShowObjectInfo;
        }
    }

    /// <summary>
    /// An empty vessel sends its warning once, guarded by Notified; otherwise the call forwards to
    /// the IControllableManually Update.
    /// </summary>
    public void UpdateProgress()
    {
        if (IngredientsParameters is null || IngredientsParameters.Count == 0)
        {
            if (Notified)
            {
                return;
            }
            Notified = true;
            NotificationsSystem.SendSideNotification(TranslationKeys.EmptyVessel,
                NotificationType.Warning);
            return;
        }
        ((IControllableManually)this).Update();
    }

    public void Transform(bool failed = false)
    {
        if (IngredientsParameters is null || IngredientsParameters.Count <= 0)
        {
            return;
        }

        var consistencyChanged = false;
        
        foreach (var ingredient in IngredientsParameters) {
            // Increments only while below the enum count minus two. With five values, an
            // ingredient at index 2 moves to 3 and stays there, so the last value is not reached
            // by this loop.
            if ((int)ingredient.Consistency < System.Enum.GetValues(typeof(Consistency)).Length - 2)
            {
                ingredient.Consistency++;
                consistencyChanged = true;
                ((IContainerContent)this).UpdateContentVisuals();
                // Progress is reset to 0 each time an ingredient's consistency changes.
                Progress.Value = 0;

                if (_mortatStat != null)
                {
                    var stat = new ConsistencyActionStatData(ingredient.Type, ingredient.Consistency);
                    _statsManager.AddStat(_mortatStat, stat);
                }
            }
        }
        
        _particleController.StopPlayingMixingParticles();
        _particleController.PlayMixingParticles(IngredientsParameters);
        
        // Additives are moved into the chocolate and removed from the list, and i-- keeps the
        // index on the element that shifted down. Any other ingredient triggers a whole-contents
        // recipe attempt that keeps unusable results, stopping at the first success.
        if (IngredientsParameters is { Count: > 1 } && IngredientUtilities.TryGetIngredientParameterForType(IngredientsParameters, IngredientType.Chocolate, out var chocolate))
        {
            for (var i = 0; i < IngredientsParameters.Count; i++)
            {
                if (IngredientsParameters[i] == chocolate)
                {
                    continue;
                }
                
                if (IngredientsParameters[i].UseType == IngredientUseType.Additive)
                {
                    chocolate.AddToIngredientsInside(IngredientsParameters[i]);
                    
                    IngredientsParameters.RemoveAt(i);
                    i--;
                }
                else if (TryGetRecipe(false))
                {
                    break;
                }
            }
        }
        else
        {
            // Tries the whole contents while ignoring unusable results. If that fails, each
            // non-chocolate ingredient is tried alone and replaced in place.
            if (!TryGetRecipe(true))
            {
                for (var i = 0; i < IngredientsParameters.Count; i++)
                {
                    if (IngredientsParameters[i].Type == IngredientType.Chocolate)
                    {
                        continue;
                    }
                    TryGetRecipe(true, IngredientsParameters[i]);
                }
            }
        }
        
        if (consistencyChanged)
        {
            TryShowConsistencyChangedNotification();
        }
        
        foreach (var ingredient in IngredientsParameters) {
            Logger?.Log(LogType.Log, "Mortar", this, 
                $"{ingredient.Type} changed consistency on {ingredient.Consistency}");
        }
    }

    /// <summary>
    /// A null ingredientParameters means the whole contents are used; otherwise a single-element
    /// list is used. An UnusableMass or Waste result returns false when ignoreFailure is set;
    /// otherwise it queues a popup and is still stored.
    /// </summary>
    private bool TryGetRecipe(bool ignoreFailure, [CanBeNull] IngredientParameters ingredientParameters = null)
    {
        if (ingredientParameters is null)
        {
            if (IngredientsParameters is null || IngredientsParameters.Count <= 0)
            {
                return false;
            }
        }
        
        if (!_recipeManager.TryGetRecipe(
            ingredientParameters == null ? IngredientsParameters : new List<IngredientParameters> {ingredientParameters},
            out var finalIngredient,
            out _, out var sameType,
            PowerLevelStatus.Powerless,
            true,
            false,
            false,
            true,
            false,
            true,
            true))
        {
            return false;
        }

        if (finalIngredient.Type == IngredientType.UnusableMass || finalIngredient.UseType == IngredientUseType.Waste)
        {
            if (ignoreFailure)
            {
                return false;
            }
            
            if (_popUpManager != null)
                _popUpManager.AddPopUpToBlockingQueue(PopupType.UnusableMassCreated, false);
        }

        var newParameters = new IngredientParameters(finalIngredient);
        
        // A single ingredient is replaced in place, keeping its amount, temperature and quality.
        // It returns false if the ingredient is no longer in the list.
        if (ingredientParameters != null && IngredientsParameters != null && IngredientsParameters.Count > 0)
        {
            var ingredientIndex = IngredientsParameters.IndexOf(ingredientParameters);

            if (ingredientIndex < 0)
            {
                return false;
            }
            
            newParameters.Amount.Value = IngredientsParameters[ingredientIndex].Amount.Value;
            newParameters.Temperature.Value = IngredientsParameters[ingredientIndex].Temperature.Value;
            newParameters.Quality = IngredientsParameters[ingredientIndex].Quality;
            
            IngredientsParameters[ingredientIndex] = newParameters;
        }
        else
        {
            // When sameType, the old ingredients go inside the new one. Otherwise the new amount
            // is the sum of the old amounts, for example 30 + 20 gives 50.
            if (sameType)
            {
                newParameters.AddToIngredientsInside(IngredientsParameters);
                newParameters.UpdateAmount(-1);
            }
            else
            {
                newParameters.Amount.Value = IngredientsParameters.Sum(ingredient => ingredient.Amount.Value);
            }
        
            // UpdateContentShape stays false while the contents are cleared and refilled, and is
            // set back to true after RefreshAmount.
            UpdateContentShape = false;
        
            ((ITransformable)this).ClearIngredients();
            IngredientsParameters.Add(newParameters);
        }

        ((ITransformable)this).RefreshAmount();
        UpdateContentShape = true;
        
        _recipeManager.TryAddStat(newParameters);

        return true;
    }

    public override List<AdditionalInfoFieldContent> GetInfo()
    {
        var resultInfo = new List<AdditionalInfoFieldContent>();
        if (IngredientsParameters == null || IngredientsParameters.Count <= 0)
        {
            var emptyContent = new AdditionalInfoFieldContent(TranslationKeys.Empty, string.Empty);
            resultInfo.Add(emptyContent);
        }
        else
        {
            foreach (var ingredient in IngredientsParameters) {
                // Per-ingredient temperature is shown only for a single ingredient; with several,
                // a total weight and an average temperature are added once.
                resultInfo.AddRange(ingredient.ToContent(parameterColor: _parameterColor, showTemperature: IngredientsParameters.Count == 1));
            }

            if (IngredientsParameters.Count > 1)
            {
                var totalWeight = new AdditionalInfoFieldContent(TranslationKeys.IngredientsTotalWeight,
                    TextFormater.FormatWeight(Amount.Value), _parameterColor);
                var averageTemperature = new AdditionalInfoFieldContent(TranslationKeys.IngredientsTemperature,
                    TextFormater.FormatTemperature(IngredientUtilities.GetAverageTemperature(IngredientsParameters)), _parameterColor);
                
                resultInfo.Add(totalWeight);
                resultInfo.Add(averageTemperature);
            }
        }

        // Capacity is listed whenever Amount is clamped, even for an empty container.
        if (Amount.IsClamped)
        {
            var capacity = new AdditionalInfoFieldContent(TranslationKeys.Capacity,
                TextFormater.FormatWeight(Amount.Max), _parameterColor);
            resultInfo.Add(capacity);
        }
        
        return resultInfo;
    }
    
    /// <summary>
    /// Builds one line per ingredient whose type and consistency both translate, and sends nothing
    /// when no line was built.
    /// </summary>
    private void TryShowConsistencyChangedNotification()
    {
        var changes = new StringBuilder();

        foreach (var ingredient in IngredientsParameters)
        {
            AddConsistencyChangedNotification(ref changes, ingredient);
        }

        if (changes.Length <= 0)
        {
            return;
        }

        var header = TranslationKeys.Translate(TranslationKeys.CurrentConsistency) + ":\n";
        // The text is already translated, and here it is placed directly into mTerm.
        var popupHeader = new LocalizedString
        {
            mTerm = header + changes
        };
        
        NotificationsSystem.SendSideNotification(popupHeader, NotificationType.Information);
        changes.Clear();
        changes = null;
    }

    private static void AddConsistencyChangedNotification(ref StringBuilder consistencyChangedNotification,
        IngredientParameters ingredient)
    {
        var ingredientType =
            TranslationKeys.GetTranslation(TranslationKeys.IngredientsTypePrefix,
                ingredient.Type.ToString());
        if (string.IsNullOrEmpty(ingredientType))
        {
            return;
        }
        var ingredientConsistency =
            TranslationKeys.GetTranslation(TranslationKeys.IngredientsConsistencyPrefix,
                ingredient.Consistency.ToString());
        if (string.IsNullOrEmpty(ingredientConsistency))
        {
            return;
        }

        // Produces a line of the form "Type: consistency" ending in a newline, with the
        // consistency lowercased.
        var content = $"{ingredientType}: {((string)ingredientConsistency).ToLower()}\n";
        
        consistencyChangedNotification.Append(content);
    }

    public void AdditionalOperationsOnStopUsing()
    {
        // Progress is created lazily with a 0..100 range and reset to 0 on both start and stop.
        Progress ??= new ClampedValue(0, 100, 0);
        Progress.Value = 0;
        StopParticle();
        StopAudio();
    }

    public void AdditionalOperationsDuringUpdate()
    {
    }

    public void AdditionalOperationsOnStartUsing()
    {
        Progress ??= new ClampedValue(0, 100, 0);
        Progress.Value = 0;
    }

    public void PlayParticle()
    {
        // The flag makes repeated calls play the particles only once until StopParticle clears it.
        if (_particlesArePlayed)
        {
            return;
        }
        _particleController.PlayMixingParticles(IngredientsParameters);
        _particlesArePlayed = true;
    }

    public void StopParticle()
    {
        if (!_particlesArePlayed)
        {
            return;
        }
        _particleController.StopPlayingMixingParticles();
        _particlesArePlayed = false;
    }

    public void ModifyMixingParticles(float value)
    {
        if(!_particlesArePlayed)
            return;
        _particleController.ModifyParticle(value, false);
    }

    public void PlayAudio()
    {
        // Chooses the filled or empty sound set by whether any ingredients are present.
        if (IngredientsParameters is not null && IngredientsParameters.Count > 0)
        {
            PlayAudio(_audioStorageFilled);
        }
        else
        {
            PlayAudio(_audioStorageEmpty);
        }
    }

    private void PlayAudio(AudioStorage storage)
    {
        // While _audioPlaying is set, a new event is not started; each play picks a random variant
        // from the storage.
        if (_audioPlayer == null || _audioSource == null || storage == null || storage.AudioDatabase == null ||
            _audioPlaying)
        {
            return;
        }

        _audioPlayer.PlayEvent(storage.GetRandomAudioEventVariant(), _audioSource);
        _audioPlaying = true;
    }

    public void StopAudio()
    {
        if (_audioPlayer == null || _audioSource == null)
        {
            return;
        }

        // The playing flag is cleared only when both player and source exist.
        _audioPlayer.StopAudio(_audioSource);

        _audioPlaying = false;
    }
}
