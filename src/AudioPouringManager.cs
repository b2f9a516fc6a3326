/*
 * Picks a pouring sound for a mix of ingredients. It finds the main ingredient and copies its
 * type, consistency, physical form and temperature into private fields. It then looks those values
 * up in an AudioPouringStorage and returns a random variant of the matched event. The fields are
 * state shared between TryFindMainIngredient and GetAudioEventVariant, so the find step must run
 * first on each call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AudioPouringManager : MonoBehaviour, IServiceLocatorComponent
{
    [SerializeField] private AudioPouringStorage _audioPouringDatabase;
    
    /// <summary>
    /// These hold the parameters of the last main ingredient found; a failed lookup leaves the
    /// previous values in place.
    /// </summary>
    private IngredientType _ingredientType;
    private Consistency _consistency;
    private PhysicalForm _physicalForm;
    private float _temperature;

    public ServiceLocator MyServiceLocator { get; set; }

    /// <summary>
    /// Returns null when no main ingredient is found or the storage yields no event; otherwise
    /// returns a random variant of the matched event.
    /// </summary>
    public AudioEventVariant GetAudioEventVariant(List<IngredientParameters> ingredientsInside)
    {
        if (!TryFindMainIngredient(ingredientsInside))
        {
            return null;
        }
        
        // The storage falls back through looser matches, so null here means no usable entry was
        // found at all.
        AudioEvent audioEvent = _audioPouringDatabase.GetAudio(_ingredientType, _consistency, _physicalForm, _temperature);

        if (audioEvent == null)
        {
            return null;
        }
        
        return _audioPouringDatabase.GetRandomAudioEventVariant(audioEvent);
    }

    private bool TryFindMainIngredient(List<IngredientParameters> ingredientsInside)
    {
        if (ingredientsInside == null || ingredientsInside.Count <= 0)
        {
            return false;
        }
        
        // A single ingredient is used directly, without sorting.
        if (ingredientsInside.Count == 1)
        {
            _ingredientType = ingredientsInside[0].Type;
            _consistency = ingredientsInside[0].Consistency;
            _physicalForm = ingredientsInside[0].PhysicalForm;
            _temperature = ingredientsInside[0].Temperature;
            
            return true;
        }

        // With several ingredients the one with the largest Amount.Value wins; OrderByDescending
        // is stable, so on a tie the earlier one in the list is picked. Example: amounts 2, 5, 5
        // pick the second entry.
        IngredientParameters mainIngredient = ingredientsInside.OrderByDescending(param => param.Amount.Value).FirstOrDefault();
        
        if (mainIngredient == null)
        {
            return false;
        }
        
        _ingredientType = mainIngredient.Type;
        _consistency = mainIngredient.Consistency;
        _physicalForm = mainIngredient.PhysicalForm;
        _temperature = mainIngredient.Temperature;
        
        return true;
    }
}
