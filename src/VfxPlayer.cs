/*
 * Drives a configured set of visual effect groups, starting each group after a delay, stopping it
 * after an optional duration, or tweening a named exposed parameter. PlayAll resets every group
 * through StopAll, then starts a delayed coroutine for event-driven groups and a parameter tween
 * for parameter-driven groups. StopEffects is the shared shutdown path: it stops the effects,
 * sends the stop event, and cancels the coroutine handle stored on the group.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.VFX;

public partial class VfxPlayer : MonoBehaviour
{
    [SerializeField] 
    private VfxObject[] _vfxObjects;
    
    private void Awake()
    {
        // Clears any effects that start playing on their own before PlayAll is called.
        StopAll();
    }
    
    public void PlayAll()
    {
        StopAll();
        
        foreach (VfxObject vfxObject in _vfxObjects)
        {
            var effects = vfxObject?.Effects;
            // A negative delay turns the group off for PlayAll, and a group without a start event
            // name is skipped even if it only uses parameters.
            if(effects == null || 
               effects.Count == 0 ||
               vfxObject.PlaybackDelay < 0) continue;
            
            if(string.IsNullOrEmpty(vfxObject.StartEventName)) continue;
            if (vfxObject.IsEventsOperated)
            {
                // The handle is kept on the group so StopEffects can cancel a pending start or
                // stop later.
                vfxObject.PlaybackCoroutine = StartCoroutine(InvokeCoroutine(vfxObject));
            }

            if (vfxObject.IsParameterOperated)
            {
                TrySetParameter(vfxObject);
            }
        }
    }
    
    private IEnumerator InvokeCoroutine(VfxObject vfxObject)
    {
        yield return new WaitForSeconds(vfxObject.PlaybackDelay);

        foreach (VisualEffect effect in vfxObject.Effects.Where(effect => effect != null))
        {
            effect.Play();
            effect.SendEvent(vfxObject.StartEventName);
        }

        // A negative duration leaves the effects running until StopAll or the next PlayAll.
        if (vfxObject.PlaybackDuration < 0) yield break;
        yield return new WaitForSeconds(vfxObject.PlaybackDuration);
        
        // Running this at the end of the coroutine also clears the stored handle.
        StopEffects(vfxObject);
    }
    
    public void StopAll()
    {
        foreach (VfxObject vfxObject in _vfxObjects)
        {
            if(vfxObject == null) continue;
            // Groups without a stop event name are skipped entirely, so their running coroutines
            // are not cancelled here.
            if(string.IsNullOrEmpty(vfxObject.StopEventName)) continue;

            StopEffects(vfxObject);
        }
    }
    
    private void StopEffects(VfxObject vfxObject)
    {
        foreach (VisualEffect effect in vfxObject.Effects.Where(effect => effect != null))
        {
            effect.Stop();
            // Send stop event only if events are operated (not just parameters are used)
            if (vfxObject.IsEventsOperated)
            {
                effect.SendEvent(vfxObject.StopEventName);
            }
        }
        
        if(vfxObject.PlaybackCoroutine == null) return;
        StopCoroutine(vfxObject.PlaybackCoroutine);
        vfxObject.PlaybackCoroutine = null;
    }

    /// <summary>
    /// Returns after the first non-null effect, so only that effect is tweened, using the group's
    /// float ParameterValue and TimeToTargetValue.
    /// </summary>
    private bool TrySetParameter(VfxObject vfxObject)
    {
        var effects = vfxObject?.Effects;
        if(effects == null || effects.Count == 0) return false;
        foreach (VisualEffect effect in vfxObject.Effects.Where(effect => effect != null))
        {
            if(effect == null) continue;
            return TrySetParameter<float>(vfxObject, effect, vfxObject.ParameterValue,vfxObject.TimeToTargetValue);
        }
        return false;
    }

    /// <summary>
    /// Applies the value to every non-null effect in every group; -1 leaves the duration choice to
    /// the per-type overloads.
    /// </summary>
    public void SetParameter<T>(T value, float timeToTargetValue = -1f, UnityEvent onEndChange = null)
    {
        if (_vfxObjects == null || _vfxObjects.Length <= 0) return;
        
        foreach (VfxObject vfxObject in _vfxObjects)
        {
            if (vfxObject == null) continue;
            foreach (VisualEffect effect in vfxObject.Effects.Where(effect => effect != null))
            {
                TrySetParameter<T>(vfxObject, effect, value, timeToTargetValue, onEndChange);
            }
        }
    }
    
    private static bool TrySetFloatParameter(VfxObject vfxObject, VisualEffect effect, float value, float timeToTargetValue = -1f, UnityEvent onEndChange = null)
    {
        if (effect == null) return false;
        // A negative time falls back to the group's TimeToTargetValue; if that is negative too,
        // nothing changes and false is returned.
        if (timeToTargetValue < 0f)
        {
            timeToTargetValue = vfxObject.TimeToTargetValue;
        }
        if (timeToTargetValue < 0f) return false;
            
        if(!effect.HasFloat(vfxObject.ParameterName)) return false;
        // The tween starts from the effect's present value, so a call made mid-change continues
        // from where the value is.
        float currentValue= effect.GetFloat(vfxObject.ParameterName);
        effect.Play();
        // The tween animates a local copy, and each update writes it back to the effect through
        // TrySetValue; onEndChange fires only when the tween completes.
        DOTween.To(() => currentValue, x => currentValue = x, value, timeToTargetValue)
            .OnUpdate(() => TrySetValue(vfxObject, effect, currentValue))
            .OnComplete(() => onEndChange?.Invoke());
        return true;
    }

    /// <summary>
    /// Integer version of the float tween above, with the same duration fallback and the same
    /// requirement that the effect exposes the named parameter.
    /// </summary>
    private static bool TrySetIntParameter(VfxObject vfxObject, VisualEffect effect, int value, float timeToTargetValue = -1f, UnityEvent onEndChange = null)
    {
        if (effect == null) return false;
        if (timeToTargetValue < 0f)
        {
            timeToTargetValue = vfxObject.TimeToTargetValue;
        }
        if (timeToTargetValue < 0f) return false;
            
        if(!effect.HasInt(vfxObject.ParameterName)) return false;
        int currentValue = effect.GetInt(vfxObject.ParameterName);
        effect.Play();
        DOTween.To(() => currentValue, x => currentValue = x, value, timeToTargetValue)
            .OnUpdate(() => TrySetValue(vfxObject, effect, currentValue))
            .OnComplete(() => onEndChange?.Invoke());
        return true;
    }
    
    private static void TrySetFloatValue(VfxObject vfxObject, VisualEffect effect, float value)
    {
        if(vfxObject == null) return;
        if (effect == null) return;
        // Writes only when the effect exposes a float with that name; other parameters are
        // silently ignored.
        if(!effect.HasFloat(vfxObject.ParameterName)) return;
        effect.SetFloat(vfxObject.ParameterName, value);
    }

    private static void TrySetIntValue(VfxObject vfxObject, VisualEffect effect, int value)
    {
        if(vfxObject == null) return;
        if (effect == null) return;
        if(!effect.HasInt(vfxObject.ParameterName)) return;
        effect.SetInt(vfxObject.ParameterName, value);
    }
}
