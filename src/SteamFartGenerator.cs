/*
 * Plays pooled steam visual effects at points, with rate and strength driven by an intensity
 * value. The plain UpdateIntensity starts or stops a per-frame loop that plays one effect at a
 * random point each time a scheduled time passes. The overload with a point plays one effect there
 * without touching that loop. Each effect gets its float VFX properties randomized and scaled by
 * Modifier, plays for a fixed or random duration, then returns to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VFX;

/// <summary>
/// Names a float property on the VFX graph and the range its random value is drawn from.
/// </summary>
[System.Serializable]
public class StringFloatPair
{
    [SerializeField]
    private string _key;
    [SerializeField]
    private ReferenceValue<float> _value;

    #region Getters

    public string Key { get { return _key; } }
    public ReferenceValue<float> Value { get { return _value; } }

    #endregion
}

public class SteamFartGenerator : MonoBehaviour
{
    #region Variables

    [SerializeField]
    private VisualEffect _steamFartVFX;

    [SerializeField]
    private Transform _fartParent;
    [SerializeField]
    private Transform _fartPointsParent;
    [SerializeField, Space(10)]
    private List<Transform> _fartPointsWithDifferentParents;
    [SerializeField]
    private PoolType _poolType;
    [SerializeField]
    [Range(0, 100)]
    private int _minIntensityThresholdPercentage = 1;
    [SerializeField]
    private bool _cullFarts;
    [SerializeField]
    private ReferenceValue<float> _fartInterval = new ReferenceValue<float>(0, true, 1, 5);
    [SerializeField]
    private ReferenceValue<float> _fartDuration = new ReferenceValue<float>(0.01f, true, 0.1f, 2);
    [SerializeField]
    private bool _randomizeFartDuration = true;
    [SerializeField]
    private bool _invertFartIntervalModifier;
    [SerializeField]
    private List<StringFloatPair> _vfxProperties;
    [SerializeField]
    private bool _debug;
    [SerializeField]
    private bool _debugCulledFarts;

    /// <summary>
    /// Filled in Awake from the parent's children plus the extra points; it stays null without a
    /// parent, which PlayRandomFart treats as having no points.
    /// </summary>
    private List<SteamFartPoint> _fartPoints;
    private UnityEngine.Pool.IObjectPool<VisualEffect> _fartsPool;
    private bool _isFarting;
    private Coroutine _playFartsCoroutine;

    public float Modifier { get; private set; }
    /// <summary>
    /// Threshold 1 gives 0.01, so intensity 0.005 stops effects while 0.01 allows them; zero never
    /// qualifies, even with threshold 0.
    /// </summary>
    private bool ShouldFart { get { return Modifier > 0f && Modifier >= (float)_minIntensityThresholdPercentage / 100; } }

    #endregion

    private void Awake()
    {
        if (_fartPointsParent == null)
        {
            return;
        }
        
        _fartPoints = new List<SteamFartPoint>(_fartPointsParent.GetComponentsInChildren<SteamFartPoint>());
        
        if (_fartPointsWithDifferentParents != null && _fartPointsWithDifferentParents.Count > 0)
        {
            _fartPoints.AddRange( _fartPointsWithDifferentParents.ConvertAll<SteamFartPoint>(point => point.GetComponent<SteamFartPoint>()));
        }
    }

    /// <summary>
    /// Created lazily. The stack pool checks for double releases and starts with capacity 10; both
    /// pools keep at most 20, and surplus released effects are destroyed.
    /// </summary>
    private UnityEngine.Pool.IObjectPool<VisualEffect> FartsPool
    {
        get
        {
            if (_fartsPool == null)
            {
                if (_poolType == PoolType.Stack)
                {
                    _fartsPool = new UnityEngine.Pool.ObjectPool<VisualEffect>(ProduceFart, OnTakeFart, OnReturnFart, OnDestroyFart, true, 10, 20);
                }
                if (_poolType == PoolType.LinkedList)
                {
                    _fartsPool = new UnityEngine.Pool.LinkedPool<VisualEffect>(ProduceFart, OnTakeFart, OnReturnFart, OnDestroyFart, false, 20);
                }
            }
            return _fartsPool;
        }
    }

    /// <summary>
    /// Repeated calls at a valid intensity only update Modifier, which the running loop reads every
    /// frame.
    /// </summary>
    public void UpdateIntensity(float intensity)
    {
        Modifier = intensity;

        if (_debug)
        {
            Debug.Log(string.Format("ShouldFart: {0} || Modifier/Intensity: {1} || ", ShouldFart, Modifier) + 
                      string.Format("MinIntensityThreshold: {0} || ", (float)_minIntensityThresholdPercentage / 100) +
                      string.Format("Modifier > MinIntensityThreshold: {0}", Modifier > ((float)_minIntensityThresholdPercentage / 100)));
        }

        if (!ShouldFart)
        {
            StopFarting();
            return;
        }

        StartFarting();
    }

    /// <summary>
    /// Modifier is still overwritten, so the loop's next delay and property scaling follow this
    /// value.
    /// </summary>
    public void UpdateIntensity(SteamFartPoint steamFartPoint, float intensity)
    {
        Modifier = intensity;

        if (!ShouldFart) 
        {
            return;
        }

        if (steamFartPoint == null)
        {
            return;
        }

        PlayRandomFart(steamFartPoint);
    }

    #region Frequent actions

    private VisualEffect ProduceFart()
    {
        var fart = Instantiate(_steamFartVFX, _fartParent, true);
        fart.transform.localPosition = Vector3.zero;
        fart.transform.localRotation = Quaternion.identity;
        fart.transform.localScale = Vector3.one;
        return fart;
    }
    private void OnTakeFart(VisualEffect steamFartVFX) { }
    private void OnReturnFart(VisualEffect steamFartVFX)
    {
        steamFartVFX.Stop();
    }
    private void OnDestroyFart(VisualEffect steamFartVFX)
    {
        Destroy(steamFartVFX.gameObject);
    }

    #endregion

    private void StartFarting()
    {
        if (_debug)
        {
            Debug.Log("Fart Generator Debug || Trying to start farting...");
        }

        if (!ShouldFart)
        {
            if (_debug)
            {
                Debug.Log("Fart Generator Debug || ...but I shouldn't...");
            }
            return;
        }

        if (_isFarting)
        {
            if (_debug)
            {
                Debug.Log("Fart Generator Debug || ...but I already am...");
            }
            return;
        }

        // A loop that ended on its own resets _isFarting but keeps its handle, so the handle is
        // cleared before starting again.
        StopFarting();
        _playFartsCoroutine = StartCoroutine(PlayFartsCoroutine());
    }
    private void StopFarting()
    {
        if (_debug)
        {
            Debug.Log("Fart Generator Debug || Trying to stop farting...");
        }

        if (!_isFarting && _playFartsCoroutine == null)
        {
            if (_debug)
            {
                Debug.Log("Fart Generator Debug || ...but I'm not farting.");
            }
            return;
        }

        if (_playFartsCoroutine != null)
        {
            StopCoroutine(_playFartsCoroutine);
        }

        if (_debug)
        {
            Debug.Log("Fart Generator Debug || ...stopped.");
        }
        _playFartsCoroutine = null;
        _isFarting = false;
    }

    /// <summary>
    /// Polls once per frame and exits by itself once ShouldFart turns false.
    /// </summary>
    private IEnumerator PlayFartsCoroutine()
    {
        if (!ShouldFart)
        {
            yield break;
        }
        if (_isFarting)
        {
            yield break;
        }

        _isFarting = true;
        float nextFartTime = GetNextFartTime();

        while (ShouldFart)
        {
            if (Time.time >= nextFartTime)
            {
                PlayRandomFart();
                nextFartTime = GetNextFartTime();
                if (_debug)
                {
                    Debug.Log("Fart Generator Debug || I'm gonna fart now... Ooof! That was a good one! Next fart in " + (nextFartTime - Time.time) + " seconds.");
                }
            }

            yield return null;
        }

        _isFarting = false;
    }

    /// <summary>
    /// Draws a delay in [Min, Max] and scales it by Modifier (or by the absolute value of 1 -
    /// Modifier when inverted); a result below Min becomes Min plus that result, and one above Max
    /// becomes Max. Example: Min 1, Max 5, draw 3, Modifier 0.2 gives 0.6, so the delay is 1.6 s.
    /// </summary>
    private float GetNextFartTime()
    {
        var modifier = _invertFartIntervalModifier ? Mathf.Abs(1 - Modifier) : Modifier;
        var random = Random.Range(_fartInterval.Min, _fartInterval.Max) * modifier;

        var clampedRandom = random < _fartInterval.Min ? _fartInterval.Min + random : random > _fartInterval.Max ? _fartInterval.Max : random;
        return Time.time + clampedRandom;
    }

    /// <summary>
    /// An explicit point wins; otherwise a random entry is used, and an empty list or null entry
    /// plays nothing.
    /// </summary>
    private void PlayRandomFart(SteamFartPoint steamFartPoint = null)
    {
        SteamFartPoint fartPoint = null;
        if (steamFartPoint != null)
        {
            fartPoint = steamFartPoint;
        }
        else if (_fartPoints != null && _fartPoints.Count > 0)
        {
            fartPoint = _fartPoints[Random.Range(0, _fartPoints.Count)];
            if (fartPoint == null)
            {
                return;
            }
        }
        else 
        {
            return;
        }
        

        var fart = FartsPool.Get();

        fart.transform.position = fartPoint.transform.position;
        fart.transform.rotation = fartPoint.transform.rotation;

        // Custom point properties replace the generator's list entirely. Example: range 2 to 4,
        // draw 3, Modifier 0.5 gives 1.5, which clamping raises to 2; keys missing from the graph
        // are skipped.
        var properties = fartPoint.UseCustomVfxProperties ? fartPoint.VfxProperties : _vfxProperties;
        foreach (var prop in properties)
        {
            if (fart.HasFloat(prop.Key))
            {
                var value = Random.Range(prop.Value.Min, prop.Value.Max) * Modifier;
                if (prop.Value.IsClamped)
                {
                    value = Mathf.Clamp(value, prop.Value.Min, prop.Value.Max);
                }
                
                fart.SetFloat(prop.Key, value );
            }
        }

        StartCoroutine(PlayFartCoroutine(fart, fartPoint));
    }

    private IEnumerator PlayFartCoroutine(VisualEffect steamFartVFX, SteamFartPoint steamFartPoint = null)
    {
        if (_steamFartVFX == null)
        {
            yield break;
        }

        // A culled effect goes straight back to the pool without playing when culling is on.
        if (_cullFarts && steamFartVFX.culled)
        {
            if (_debugCulledFarts)
            {
                Debug.Log("Fart culled...");
            }

            FartsPool.Release(steamFartVFX);
            yield break;
        }

        steamFartVFX.Play();

        if (steamFartPoint != null)
        {
            steamFartPoint.Fart();
        }

        // The duration is random in [Min, Max], or the reference value when randomizing is off.
        var fartDuration = _randomizeFartDuration ? Random.Range(_fartDuration.Min, _fartDuration.Max) : _fartDuration.Value;

        yield return new WaitForSeconds(fartDuration);

        steamFartVFX.Stop();
        FartsPool.Release(steamFartVFX);
    }
}
