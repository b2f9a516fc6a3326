using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Asset that stores visual data for products. Particle lookups merge the ingredient and chocolate
/// lists into one cached list the first time any lookup needs it; topping lookups read
/// ToppingObjects directly.
/// </summary>
[CreateAssetMenu(fileName = "Particle Storage", menuName = "ScriptableObjects/Particle Storage")]
public class VisualsStorage : ScriptableObject
{
    public List<ParticleObject<IngredientType>> IngredientsParticles = new List<ParticleObject<IngredientType>>();
    public List<ParticleObject<ChocolateType>> ChocolateParticles = new List<ParticleObject<ChocolateType>>();
    public List<ToppingObject> ToppingObjects = new List<ToppingObject>();

    /// <summary>
    /// The backing field is not serialized, so the flag starts false each time the asset is loaded.
    /// Initialize sets it true only when the merged list has at least one entry.
    /// </summary>
    [field: System.NonSerialized] public bool IsInitialized { get; private set; } 
    /// <summary>
    /// Holds the ingredient entries first, then the chocolate entries. FirstOrDefault scans in that
    /// order, so when both lists match, the ingredient entry is chosen.
    /// </summary>
    private List<ParticleObject> _particleObjects;
    
    /// <summary>
    /// Tries three passes, each looser than the last: type, consistency and form; then type and
    /// consistency; then type alone. A pass is skipped when its match has a null Prefab, so an
    /// exact match with no Prefab falls through to a looser entry.
    /// </summary>
    public GameObject GetParticlePrefab<T>(T productType, Consistency consistency, PhysicalForm physicalForm)
    {
        if (IngredientsParticles.Count == 0 && ChocolateParticles.Count == 0)
            return null;

        if (!IsInitialized)
            Initialize();

        GameObject particlePrefab = null;
        if (_particleObjects is {Count: > 0})
        {
            // The static object.Equals compares the boxed productType with the entry's product
            // type. A match therefore needs both values to compare equal, not just the same
            // underlying number.
            particlePrefab = _particleObjects.FirstOrDefault(particle => Equals(particle.GetProductType(), productType) &&
                                                                         particle.Consistency == consistency && particle.PhysicalForm == physicalForm)?.Prefab;

            if (particlePrefab == null)
            {
                particlePrefab = _particleObjects.FirstOrDefault(particle => Equals(particle.GetProductType(), productType) &&
                                                                             particle.Consistency == consistency)?.Prefab;
            }
            
            if (particlePrefab == null)
            {
                particlePrefab = _particleObjects.FirstOrDefault(particle => Equals(particle.GetProductType(), productType))?.Prefab;
            }
        }
        
        return particlePrefab;
    }
    
    /// <summary>
    /// Uses the same three passes as GetParticlePrefab but reads MixingParticlePrefab. A null
    /// mixing prefab moves on to the next pass, so this can pick a different entry than
    /// GetParticlePrefab does for the same arguments.
    /// </summary>
    public GameObject GetMixingParticlePrefab<T>(T productType, Consistency consistency, PhysicalForm physicalForm)
    {
        if (IngredientsParticles.Count == 0 && ChocolateParticles.Count == 0)
            return null;

        if (!IsInitialized)
            Initialize();

        GameObject particlePrefab = null;
        if (_particleObjects is {Count: > 0})
        {
            particlePrefab = _particleObjects.FirstOrDefault(particle => Equals(particle.GetProductType(), productType) &&
                                                                         particle.Consistency == consistency && particle.PhysicalForm == physicalForm)?.MixingParticlePrefab;

            if (particlePrefab == null)
            {
                particlePrefab = _particleObjects.FirstOrDefault(particle => Equals(particle.GetProductType(), productType) &&
                                                                             particle.Consistency == consistency)?.MixingParticlePrefab;
            }
            
            if (particlePrefab == null)
            {
                particlePrefab = _particleObjects.FirstOrDefault(particle => Equals(particle.GetProductType(), productType))?.MixingParticlePrefab;
            }
        }
        
        return particlePrefab;
    }

    public bool CheckParticleStorage()
    {
        if (IsInitialized)
        {
            if(_particleObjects is { Count: 0 })
                return false;
        }
        
        // When both source lists are empty, Initialize leaves _particleObjects null, and the check
        // below then returns false.
        if (!IsInitialized)
            Initialize();
        
        return _particleObjects is { Count: > 0 };
    }
    
    /// <summary>
    /// Runs its work only once per load. Entries added to the public lists afterwards are not seen
    /// until the asset reloads. With empty lists the flag stays false, so later calls try again.
    /// </summary>
    private void Initialize()
    {
        if (IsInitialized)
            return;
        
        if (IngredientsParticles.Count == 0 && ChocolateParticles.Count == 0)
            return;

        _particleObjects = new List<ParticleObject>();
        
        // Cast throws if any entry cannot convert to ParticleObject. The order of these two
        // AddRange calls sets the tie-breaking order of every lookup.
        _particleObjects.AddRange(IngredientsParticles.Cast<ParticleObject>().ToList());
        _particleObjects.AddRange(ChocolateParticles.Cast<ParticleObject>().ToList());
        IsInitialized = _particleObjects.Count > 0;
    }

    /// <summary>
    /// Unlike the prefab lookups, the first entry found here is final, even when its Index is
    /// negative. Index is -1 when nothing matches; for example, a found entry with Index -1 returns
    /// false.
    /// </summary>
    public bool TryGetIndex<T>(T productType, Consistency consistency, PhysicalForm physicalForm, out int index)
    {
        index = -1;
        if (IngredientsParticles.Count == 0 && ChocolateParticles.Count == 0)
            return false;
        if (!IsInitialized)
            Initialize();

        ParticleObject particle = null;
        if (_particleObjects is { Count: > 0 })
        {
            particle = _particleObjects.FirstOrDefault(particle => Equals(particle.GetProductType(), productType) &&
                                                                   particle.Consistency == consistency && particle.PhysicalForm == physicalForm);

            if (particle == null)
            {
                particle = _particleObjects.FirstOrDefault(particle => Equals(particle.GetProductType(), productType) &&
                                                                       particle.Consistency == consistency);
            }
            
            if (particle == null)
            {
                particle = _particleObjects.FirstOrDefault(particle => Equals(particle.GetProductType(), productType));
            }
        }

        if (particle == null)
            return false;
        index = particle.Index;

        return index >= 0;
    }
    
    /// <summary>
    /// Black doubles as "no color". An entry whose Color is black still leaves color black, and the
    /// method returns false, the same as when nothing matches.
    /// </summary>
    public bool TryGetColor<T>(T productType, Consistency consistency, PhysicalForm physicalForm, out Color color)
    {
        color = Color.black;
        if (IngredientsParticles.Count == 0 && ChocolateParticles.Count == 0)
            return false;
        if (!IsInitialized)
            Initialize();

        ParticleObject particle = null;
        if (_particleObjects is { Count: > 0 })
        {
            particle = _particleObjects.FirstOrDefault(particle => Equals(particle.GetProductType(), productType) &&
                                                                   particle.Consistency == consistency && particle.PhysicalForm == physicalForm);

            if (particle == null)
            {
                particle = _particleObjects.FirstOrDefault(particle => Equals(particle.GetProductType(), productType) &&
                                                                       particle.Consistency == consistency);
            }
            
            if (particle == null)
            {
                particle = _particleObjects.FirstOrDefault(particle => Equals(particle.GetProductType(), productType));
            }
        }

        if (particle == null)
            return false;
        color = particle.Color;
        
        return color != Color.black;
    }

    /// <summary>
    /// Returns false for an empty list. A null list matches neither pattern, so it also returns
    /// false.
    /// </summary>
    public bool CheckToppingStorage()
    {
        if (ToppingObjects is { Count: 0 })
            return false;
            
        return ToppingObjects is { Count: > 0 };
    }
    
    /// <summary>
    /// Matches on Type alone, without the consistency or form fallbacks, and returns the first
    /// matching entry in list order.
    /// </summary>
    public bool TryGetToppingObject(IngredientType toppingType, out ToppingObject toppingObject)
    {
        toppingObject = null;
        
        if (ToppingObjects is not { Count: > 0 })
            return false;

        var particle = ToppingObjects.FirstOrDefault(toppingToReturn => toppingToReturn.Type == toppingType);

        if (particle == null)
            return false;
        
        toppingObject = particle;
            
        return toppingObject != null;
    }
}
