/*
 * Starts the bell and the whistle at full intensity when progress ends, and stops them when
 * progress starts and on Start. Each is used only if it is assigned, active and enabled, so a
 * disabled bell or whistle keeps whatever state it had.
 */
using UnityEngine;

public class WorkProgressVisualizer : MonoBehaviour
{
    [SerializeField]
    private Bell _bell;
    [SerializeField]
    private Whistle _whistle;

    private void Start()
    {
        Reset();
    }

    public void OnEndProgress()
    {
        if(_bell != null && _bell.isActiveAndEnabled && _bell.enabled)
        {
            _bell.Work(true);
        }
        if(_whistle != null && _whistle.isActiveAndEnabled && _whistle.enabled)
        {
            _whistle.Work(true);
        }
    }

    public void OnStartProgress()
    {
        Reset();
    }

    public void Reset()
    {
        if(_bell != null && _bell.isActiveAndEnabled && _bell.enabled)
        {
            _bell.Work(false);
        }
        if(_whistle != null && _whistle.isActiveAndEnabled && _whistle.isActiveAndEnabled)
        {
            _whistle.Work(false);
        }
    }
}
