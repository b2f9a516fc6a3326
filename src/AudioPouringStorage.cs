/*
 * Asset holding a list of PouringAudio entries. It resolves ingredient parameters to an AudioEvent
 * by trying looser and looser matches, and it picks a random variant from an event.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Audio Pouring Storage", menuName = "ScriptableObjects/Audio/Audio Pouring Storage")]
public class AudioPouringStorage : ScriptableObject
{
    [SerializeField] private List<PouringAudio> IngredientsAudio = new List<PouringAudio>();

    public AudioEvent GetAudio(IngredientType ingredientType, Consistency consistency, PhysicalForm physicalForm, float temperature)
    {
        // An empty list returns null here, before the final fallback would index the first
        // element.
        if (IngredientsAudio.Count == 0)
        {
            return null;
        }
        
        // Tier one matches type, consistency and form exactly, with the entry's Temperature at or
        // below the given one. The first such entry in list order wins, not the closest
        // temperature. Example: entries at 0 and 50 with temperature 60 return whichever is listed
        // first.
        AudioEvent findAudio =
            IngredientsAudio.FirstOrDefault(audio => audio.IngredientType == ingredientType
                                                  && audio.Consistency == consistency
                                                  && audio.PhysicalForm == physicalForm
                                                  && audio.Temperature <= temperature)?.AudioDatabase;

        // Tier two drops consistency. A matching entry with no event assigned also gives null, so
        // the search moves on to the next tier.
        if (findAudio == null)
        {
            findAudio = IngredientsAudio
                                          .FirstOrDefault(audio => audio.IngredientType == ingredientType
                                                                && audio.PhysicalForm == physicalForm
                                                                && audio.Temperature <= temperature)?.AudioDatabase;
        }

        // Tier three keeps only physical form and the temperature bound.
        if (findAudio == null)
        {
            findAudio = IngredientsAudio
                                          .FirstOrDefault(audio => audio.PhysicalForm == physicalForm
                                                                && audio.Temperature <= temperature)?.AudioDatabase;
        }
        
        // Tier four ignores temperature and matches on physical form alone.
        if (findAudio == null)
        {
            findAudio = IngredientsAudio.FirstOrDefault(audio => audio.PhysicalForm == physicalForm)?.AudioDatabase;
        }

        // The last resort is the first entry's event, so a non-empty list returns null only if
        // that entry has no event assigned.
        if (findAudio == null)
        {
            findAudio = IngredientsAudio[0].AudioDatabase;
        }
        
        if (findAudio == null)
        {
            return null;
        }

        return findAudio;
    }

    public AudioEventVariant GetRandomAudioEventVariant(AudioEvent audioEvent)
    {
        // The integer overload of Random.Range excludes its max, so for 3 variants the index is 0,
        // 1 or 2.
        return audioEvent.EntryList[Random.Range(0, audioEvent.EntryList.Count)];
    }
}
