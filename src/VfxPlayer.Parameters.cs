using UnityEngine.Events;
using UnityEngine.VFX;

/// <summary>
/// The rest of VfxPlayer: a parameter value goes to the float or the int setter by its type.
/// </summary>
public partial class VfxPlayer
{
    /// <summary>
    /// Values of any type other than float and int are not set.
    /// </summary>
    private static bool TrySetParameter<T>(VfxObject vfxObject, VisualEffect effect, T value, float timeToTargetValue = -1f, UnityEvent onEndChange = null)
    {
        return value switch
        {
            float floatValue => TrySetFloatParameter(vfxObject, effect, floatValue, timeToTargetValue, onEndChange),
            int intValue => TrySetIntParameter(vfxObject, effect, intValue, timeToTargetValue, onEndChange),
            _ => false
        };
    }

    private static void TrySetValue(VfxObject vfxObject, VisualEffect effect, float value) => TrySetFloatValue(vfxObject, effect, value);

    private static void TrySetValue(VfxObject vfxObject, VisualEffect effect, int value) => TrySetIntValue(vfxObject, effect, value);
}
