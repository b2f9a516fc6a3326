/*
 * Drives particle effects for a container of ingredients along two separate paths. For pouring,
 * Play gets a prefab for the main ingredient from the VisualsManager, spawns it at _particlePoint,
 * starts it and records each system's base emission rate. ModifyParticle then scales those rates,
 * and Stop halts and destroys the effect, after _delayTime if the object is active. For mixing,
 * PlayMixingParticles starts one copy per mixing point, and StopPlayingMixingParticles destroys
 * them. _isPlaying and _isMixingPlaying make repeat start calls do nothing until the matching stop
 * has run.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ParticleController : MonoBehaviour, IServiceLocatorComponent
{
    #region Serialized fields

    [ServiceLocatorComponent(true)]
    private VisualsManager _visualsManager;

    [SerializeField] private Transform _particleRotate;
    [SerializeField] private Transform _particlePoint;
    [SerializeField] private bool _setRotation = false;
    [SerializeField] private bool _isOtherShape = false;
    [SerializeField] private bool _isSizeDepends = false;
    [SerializeField] private ParticleSystemShapeType _shapeType;
    [SerializeField] private Vector3 _shapeSize;
    /// <summary>
    /// An extra factor applied only to mixing emission in ModifyParticle, on top of the value
    /// passed in.
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float _mixingEmmisionModifier = 1f;
    [SerializeField] private float _speedModifier = 2f;
    /// <summary>
    /// Seconds Stop waits before stopping the pouring effect; zero stops it at once.
    /// </summary>
    [SerializeField] private float _delayTime = 0f;
    [SerializeField] private bool _mixingParticles = false;
    /// <summary>
    /// Each transform here receives its own mixing particle instance.
    /// </summary>
    [SerializeField] private List<Transform> _mixingParticlesPoints = null;
    #endregion

    #region Public Members

    #region IServiceComponent

    public ServiceLocator MyServiceLocator { get; set; }

    #endregion

    public void Play(List<IngredientParameters> ingredientsInside)
    {
        // The guards run in order: if an effect is already playing, no ingredient can be used, or
        // the spawned prefab has no particle systems, the call returns with nothing started.
        if (_isPlaying) return;
        if(!TryFindMainIngredient(ingredientsInside)) return;
        if (_particleSystems == null) return;
        _particlePrefab.SetActive(true);
        // Base rates are stored in the same order as _particleSystems so that ModifyParticle can
        // match them by index.
        _emissionRateOverTimeList.Clear();
        foreach (var particle in _particleSystems)
        {
            particle.Play();

            var particleEmission = particle.emission;
            _emissionRateOverTimeList.Add(particleEmission.rateOverTime.constant);
        }
        _isPlaying = true;
    }
    public void Stop()
    {
        // A pending delayed stop is cancelled before a new one is scheduled.
        if (_coroutine != null) StopCoroutine(_coroutine);
        // Unity cannot start a coroutine on an inactive object, so in that case the effect is
        // stopped at once instead of after a wait.
        if (gameObject.activeInHierarchy)
        {
            _coroutine = StartCoroutine(LetParticlesFall());
        }
        else
        {
            StopPlayingParticle();
        }
    }

    public void PlayMixingParticles(List<IngredientParameters> ingredientsInside)
    {
        if (_isMixingPlaying) return;
        if (!TryFindMainIngredientForMixing(ingredientsInside)) return;
        // Returns when the spawn list is empty, for example when no prefab or no mixing point was
        // available.
        if (_spawnedMixingParticles == null || _spawnedMixingParticles.Count <= 0) return;
        _particleSystemsForMixing = null;
        _mixingEmissionRateOverTimeList.Clear();
        foreach (var mixingParticle in _spawnedMixingParticles)
        {
            mixingParticle.SetActive(true);
            // The array is replaced for each spawned object, so after the loop it holds the
            // systems of the last instance, while the rate list gathers entries from every
            // instance in spawn order.
            _particleSystemsForMixing = mixingParticle.GetComponentsInChildren<ParticleSystem>();
            foreach (var particle in _particleSystemsForMixing)
            {
                particle.Play();

                var particleEmission = particle.emission;
                _mixingEmissionRateOverTimeList.Add(particleEmission.rateOverTime.constant);
            }
        }
        _isMixingPlaying = true;
    }

    public void StopPlayingMixingParticles()
    {
        if (_spawnedMixingParticles == null || _spawnedMixingParticles.Count <= 0) return;
        foreach (var spawnedParticle in _spawnedMixingParticles)
        {
            // Destroying the instances also ends their particles, and resetting the flag lets
            // PlayMixingParticles run again.
            Destroy(spawnedParticle);
        }
        _spawnedMixingParticles.Clear();
        _isMixingPlaying = false;
    }

    public void ModifyParticle(float value, bool pouringParticle = true)
    {
        // Each path returns when its system array is null, as before Play or after a stop.
        if (pouringParticle && _particleSystems == null) return;
        if (!pouringParticle && _particleSystemsForMixing == null) return;
        int index = 0;
        if (pouringParticle)
        {
            foreach (var particle in _particleSystems)
            {
                // value multiplies the recorded base rates: a base of 40 with value 0.5 gives 20
                // particles per second.
                SetEmission(particle, value, index, _emissionRateOverTimeList);
                SetSizeDepends(particle, value);
                index++;
            }
        }
        else
        {
            foreach (var particle in _particleSystemsForMixing)
            {
                // With _mixingEmmisionModifier 0.6, value 0.5 and a base of 40, the rate becomes
                // 40 × 0.3 = 12.
                SetEmission(particle, value * _mixingEmmisionModifier, index, _mixingEmissionRateOverTimeList);
                index++;
            }
        }
    }
    #endregion

    #region Private Members
    /// <summary>
    /// The instance SetParticle spawns under _particlePoint for the pouring effect;
    /// StopPlayingParticle destroys it.
    /// </summary>
    private GameObject _particlePrefab;
    private List<float> _emissionRateOverTimeList = new();
    private List<float> _mixingEmissionRateOverTimeList = new();
    private ParticleSystem[] _particleSystems;
    private ParticleSystem[] _particleSystemsForMixing;
    private List<GameObject> _spawnedMixingParticles = new List<GameObject>();
    private bool _isPlaying;
    private bool _isMixingPlaying;
    private Coroutine _coroutine;

    private bool TryFindMainIngredient(List<IngredientParameters> ingredientsInside)
    {
        // The choice goes in this order: a chocolate type parameter anywhere in the list wins and
        // uses the chocolate prefab with VeryFine consistency and Solid form; a single ingredient
        // is used as it is; otherwise the ingredient with the largest Amount.Value is chosen.
        if (ingredientsInside == null || ingredientsInside.Count <= 0) return false;
        if(IngredientUtilities.TryGetParameterValue<ChocolateType>(ingredientsInside, ParameterType.ChocolateType, out ChocolateType chocolateType)) 
        {
            SetParticle(_visualsManager.GetParticlePrefab(chocolateType, Consistency.VeryFine, PhysicalForm.Solid));
            return true;
        }
        if (ingredientsInside.Count == 1) 
        {
            GetParticlePrefabFor(ingredientsInside[0].Type, ingredientsInside[0].Consistency, ingredientsInside[0].PhysicalForm);
            // Returns true even when no prefab is found; Play then depends on its null
            // _particleSystems check.
            return true;
        }
        // OrderByDescending is stable, so ties go to the earlier entry: amounts 30, 50, 50 select
        // the second item.
        IngredientParameters mainIngredient = ingredientsInside.OrderByDescending(param => param.Amount.Value).FirstOrDefault();
        if(mainIngredient == null) return false;
        GetParticlePrefabFor(mainIngredient.Type, mainIngredient.Consistency, mainIngredient.PhysicalForm);
        return true;
    }

    private void GetParticlePrefabFor(IngredientType ingredientType = IngredientType.None, Consistency consistency = Consistency.VeryFine, PhysicalForm physicalForm = PhysicalForm.Solid)
    {
        // When the injected manager is absent it is looked up through the service locator; if that
        // fails, a warning is logged and no particle is set.
        if (_visualsManager == null) 
        {
            MyServiceLocator.TryGetServiceLocatorComponent(out _visualsManager, false, true);
            if (_visualsManager == null)
            {
                Debug.LogWarning("An attempt to get particle manager was unsuccessful");
                return;
            }
        }
        GameObject particle = _visualsManager.GetParticlePrefab(ingredientType, consistency, physicalForm);
        SetParticle(particle);
    }

    private IEnumerator LetParticlesFall() 
    {
        if (!_isPlaying) yield break;
        if (_particleSystems == null) yield break;
        // A zero delay stops the effect in the same frame instead of yielding a zero-second wait.
        if(_delayTime == 0) 
        {
            StopPlayingParticle();
            yield break;
        }
        yield return new WaitForSeconds(_delayTime);
        StopPlayingParticle();
    }

    private void StopPlayingParticle() 
    {
        // Particle systems are stopped only while the object is active, but the state is reset and
        // the instance destroyed in either case.
        if (gameObject.activeInHierarchy) 
        {
            foreach (var item in _particleSystems)
            {
                item.Stop();
            }
        }
        _particleSystems = null;
        _emissionRateOverTimeList.Clear();
        _isPlaying = false;
        Destroy(_particlePrefab);
    }

    private void SetParticle(GameObject particle)
    {
        if (particle == null) return;
        
        // Instantiating with _particlePoint as parent and then setting the world position places
        // the effect exactly at the point.
        _particlePrefab = Instantiate(particle,_particlePoint);
        _particlePrefab.transform.SetParent(_particlePoint);
        _particlePrefab.transform.position = _particlePoint.position;
        // Copies the local rotation of _particleRotate onto the instance when _setRotation is on.
        if (_setRotation) _particlePrefab.transform.localRotation = _particleRotate.localRotation;
        _particleSystems = _particlePrefab.GetComponentsInChildren<ParticleSystem>();
        SetShape(_shapeType);
    }
    private void SetShape(ParticleSystemShapeType shapeType)
    {
        // The shape type of each system is overridden only when _isOtherShape is set, and the
        // prefab's scale is kept when _shapeSize is zero.
        if (!_isOtherShape)  return;
        foreach (var item in _particleSystems)
        {
            var shape = item.shape;
            shape.shapeType = shapeType;
            if (_shapeSize != Vector3.zero) 
                shape.scale = _shapeSize;
        }
    }
    private void SetEmission(ParticleSystem particle, float value, int index, List<float> emissionRates) 
    {
        // A negative value, a negative index or a null system leaves the current rate unchanged.
        if (value < 0 || index < 0 || particle == null) return;
        var emission = particle.emission;
        emission.rateOverTime = emissionRates[index] * value;
    }
    private void SetSizeDepends(ParticleSystem particle, float value) 
    {
        if (!_isSizeDepends) return;
        if (value < 0 || particle == null) return;
        var shape = particle.shape;
        // The scale is _shapeSize times value, so (2, 1, 1) with value 0.5 gives (1, 0.5, 0.5).
        shape.scale = new Vector3(_shapeSize.x * value, _shapeSize.y * value, _shapeSize.z * value);
    }
    private void SetSpeed(ParticleSystem particle, float value)
    {
        if (value < 0 || particle == null) return;
        var velOverTime = particle.velocityOverLifetime;
        // The speed modifier is value times _speedModifier, so 0.5 with the default of 2 gives 1.
        velOverTime.speedModifier = new ParticleSystem.MinMaxCurve(value * _speedModifier);
    }
    private bool TryFindMainIngredientForMixing(List<IngredientParameters> ingredientsInside)
    {
        if (ingredientsInside == null || ingredientsInside.Count <= 0) return false;
        // Uses the same selection rules as TryFindMainIngredient, except that chocolate uses Whole
        // consistency and the mixing prefab lookup.
        if(IngredientUtilities.TryGetParameterValue<ChocolateType>(ingredientsInside, ParameterType.ChocolateType, out ChocolateType chocolateType))
        {
            SetMixingParticles(_visualsManager.GetMixingParticlePrefab(chocolateType, Consistency.Whole, PhysicalForm.Solid));
            return true;
        }
        if (ingredientsInside.Count == 1)
        {
            GetMixingParticlePrefabFor(ingredientsInside[0].Type, ingredientsInside[0].Consistency, ingredientsInside[0].PhysicalForm);
            return true;
        }
        IngredientParameters mainIngredient = ingredientsInside.OrderByDescending(param => param.Amount.Value).FirstOrDefault();
        if (mainIngredient == null) return false;
        GetMixingParticlePrefabFor(mainIngredient.Type, mainIngredient.Consistency, mainIngredient.PhysicalForm);
        return true;
    }

    private void GetMixingParticlePrefabFor(IngredientType ingredientType = IngredientType.None, Consistency consistency = Consistency.VeryFine, PhysicalForm physicalForm = PhysicalForm.Solid)
    {
        if (_visualsManager == null)
        {
            MyServiceLocator.TryGetServiceLocatorComponent(out _visualsManager, false, true);
            if (_visualsManager == null)
            {
                Debug.LogWarning("An attempt to get particle manager was unsuccessful");
                return;
            }
        }
        GameObject particle = _visualsManager.GetMixingParticlePrefab(ingredientType, consistency, physicalForm);
        SetMixingParticles(particle);
    }

    private void SetMixingParticles(GameObject particle) 
    {
        if (particle == null) return;
        // With no mixing points nothing is spawned and the existing list is kept.
        if (_mixingParticlesPoints == null || _mixingParticlesPoints.Count <= 0) return;

        // The list is emptied before spawning so that it holds only this call's instances, one per
        // mixing point.
        _spawnedMixingParticles.Clear();

        foreach (var mixingPoint in _mixingParticlesPoints)
        {
            GameObject spawnedParticle = Instantiate(particle, mixingPoint);
            spawnedParticle.transform.SetParent(mixingPoint);
            spawnedParticle.transform.position = mixingPoint.position;
            _spawnedMixingParticles.Add(spawnedParticle);
        }
    }
    #endregion
}
