/*
 * Ingredient container that works as a bin with a tweened lid. Opening and closing rotate the lid
 * on one chosen local axis with DOTween and play a random clip from separate open and close audio
 * storages. Closing and stopping filling both empty the stored ingredient list. Use destroys the
 * object thrown in, and CheckIsTutorial warns during the tutorial. SetAnimationTarget picks where
 * an item's animation aims, and GetInfo builds the info rows.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GarbageCan : IngredientContainer, IPlayAudio, IOpenable
{
    public bool IsOpen => _isOpen;

    [ServiceLocatorComponent(true, false)] private TutorialManager _tutorialManager;
    [ServiceLocatorComponent(true, false)] private NotificationsSystem _notyficationSystem;

    [SerializeField] private Transform _lidTransform;
    [SerializeField] private float _lidOpenAngle = -70f;
    [SerializeField] private Axis _workingAxis = Axis.Z;
    /// <summary>
    /// Both lid tweens last this long. The value is not serialized, so it can only be changed in
    /// code.
    /// </summary>
    private float _durationOfAnimation = .5f;
    private bool _isOpen = false;

    [SerializeField]
    private AudioPlayer _audioPlayerOpen;
    [SerializeField]
    private AudioSource _audioSourceOpen;
    [SerializeField]
    private AudioStorage _audioStorageOpen;

    [SerializeField]
    private AudioPlayer _audioPlayerClose;
    [SerializeField]
    private AudioSource _audioSourceClose;
    [SerializeField]
    private AudioStorage _audioStorageClose;

    /// <summary>
    /// Null is ignored. Otherwise Unity's Destroy removes the object at the end of the current
    /// frame rather than immediately.
    /// </summary>
    public void Use(GameObject gameObject)
    {
        if (gameObject == null) return;

        Destroy(gameObject);
    }

    public void OpenContainer()
    {
        if (_lidTransform == null) return;

        PlayAudio(_audioPlayerOpen,_audioSourceOpen,_audioStorageOpen.GetRandomAudioEventVariant());
        // The tween starts and _isOpen flips at the same moment, so IsOpen already reports true
        // while the lid is still moving.
        _lidTransform.DOLocalRotate(GetNewRotation(_lidOpenAngle), _durationOfAnimation);
        _isOpen = true;
    }
    public void CloseContainer()
    {
        if (_lidTransform == null) return;

        _lidTransform.DOLocalRotate(GetNewRotation(0), _durationOfAnimation);
        _isOpen = false;
        PlayAudio(_audioPlayerClose,_audioSourceClose,_audioStorageClose.GetRandomAudioEventVariant());
        // Closing discards whatever was thrown in, so no ingredient data survives the lid
        // shutting.
        ClearIngredientsInside();
    }
    
    public bool CheckIsTutorial()
    {
        // When the tutorial is active, the caller gets true back and a centered warning is shown.
        // This method does not block anything itself.
        bool isTutorial = _tutorialManager.IsTutorial;

        if (isTutorial)
        {
            _notyficationSystem.SendCenterNotification(
                TranslationKeys.CannotThrowRubbishOnTutorial, NotificationType.Warning);
        }
        
        return isTutorial;
    }
    
    public Transform SetAnimationTarget(ItemData data)
    {
        if (AnimationsContainer == null)
        {
            Debug.LogWarning($"AnimationsContainer is not set in {this}");
            return null;
        }
        var targetForAnimation = AnimationsContainer.TargetForAnimation;
        if (targetForAnimation == null || targetForAnimation.Count <= 0)
        {
            Debug.LogWarning($"AnimationsContainer.TargetForAnimation is empty in {this}");
            return null;
        }
        // List order decides the result: the first entry that matches the exact item, or whose
        // item has the catch-all Id "All", wins. An early "All" entry therefore shadows specific
        // entries after it.
        foreach (var target in AnimationsContainer.TargetForAnimation)
        {
            if (target.item == data || target.item.Id == "All")
                return target.target;
        }

        return null;
    }

    public void ClearIngredientsInside()
    {
        if (IngredientsParameters.Count > 0)
            IngredientsParameters.Clear();
    }

    public override List<AdditionalInfoFieldContent> GetInfo()
    {
        List<AdditionalInfoFieldContent> contents = new List<AdditionalInfoFieldContent>();

        //collecting all information about ingredients (name, parameters...)
        if (IngredientsParameters == null || IngredientsParameters.Count <= 0)
        {
            AdditionalInfoFieldContent content = new AdditionalInfoFieldContent(
                TranslationKeys.Empty, 
                string.Empty); 
            contents.Add(content);
            return contents;
        }
        foreach (IngredientParameters ingredient in IngredientsParameters)
        {
            contents.AddRange(ingredient.ToMoreContent());
        }

        // A total weight row is added only with two or more ingredients. A single ingredient gets
        // just its own rows.
        if (IngredientsParameters.Count > 1)
        {
                //collecting the total weight of all ingredients
                AdditionalInfoFieldContent fieldWeight = new AdditionalInfoFieldContent(
                    TranslationKeys.IngredientsTotalWeight,
                    TextFormater.FormatWeight(Amount.Value, true),
                    _parameterColor);
                contents.Add(fieldWeight);
        }


        return contents;
    }

    private Vector3 GetNewRotation(float value)
    {
        // Only the working axis gets the new value; the other two keep the lid's current local
        // Euler angles.
        Vector3 currentRotation = _lidTransform.localEulerAngles;
        Vector3 newRotation = currentRotation;

        // For example, with the Z axis and an open angle of -70, a lid at (0, 90, 0) goes to (0,
        // 90, -70). An unlisted Axis value keeps the current rotation.
        newRotation = _workingAxis switch
        {
            Axis.X => new Vector3(value, currentRotation.y, currentRotation.z),
            Axis.Y => new Vector3(currentRotation.x, value, currentRotation.z),
            Axis.Z => new Vector3(currentRotation.x, currentRotation.y, value),
            _ => newRotation
        };

        return newRotation;
    }

    private void PlayAudio(AudioPlayer audioPlayer, AudioSource audioSource, AudioEventVariant audioEventVariant)
    {
        // A missing player, source or clip skips the sound silently, while the lid still moves.
        if (audioPlayer == null || audioSource == null || audioEventVariant == null) return;
        ((IPlayAudio)this).PlayOneShotWithAudioSourceSetting(audioPlayer, audioSource, audioEventVariant);
    }
    
    public override void AdditionalOperationsOnStopFilling()
    {
        base.AdditionalOperationsOnStopFilling();
        // The base runs first, so it still sees the ingredients before they are cleared.
        ClearIngredientsInside();
    }
}
