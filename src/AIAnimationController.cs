/*
 * Plays named Animator states for an AI character. SwitchAnimation starts a coroutine that waits
 * until layer 0 is neither in nor moving to the requested state. It then cross-fades to that state
 * on the given layer. Only the newest switch request stays pending.
 */
#region

using System.Collections;
using UnityEngine;

#endregion

public class AIAnimationController : MonoBehaviour, IServiceLocatorComponent
{
    [SerializeField]
    private float _animationCrossFade = 0.1f;

    [SerializeField]
    private Animator _animator;

    private Coroutine _switchCoroutine;

    public void SwitchAnimation(AIAnimationType animation, int layer)
    {
        // Stopping the waiting coroutine lets a newer request replace an older one that has not
        // fired yet.
        if (_switchCoroutine is not null)
            StopCoroutine(_switchCoroutine);

        _switchCoroutine = StartCoroutine(ChangeAnimation(animation, layer));
    }


    private IEnumerator ChangeAnimation(AIAnimationType animation, int layer)
    {
        while (_animator.GetNextAnimatorStateInfo(0).IsName(animation.ToString()) ||
               _animator.GetCurrentAnimatorStateInfo(0).IsName(animation.ToString()))
            yield return null;

        // The fade length is in seconds, so the default 0.1 blends over a tenth of a second.
        _animator.CrossFadeInFixedTime(animation.ToString(), _animationCrossFade, layer);
    }

    public bool CheckIsCurrentAnimation(AIAnimationType animation, int layer = 0)
    {
        return _animator.GetCurrentAnimatorStateInfo(layer).IsName(animation.ToString());
    }

    public void UpdateWalkParameters(float walkX)
    {
        _animator.SetFloat("WalkSpeed", walkX);
    }

    public ServiceLocator MyServiceLocator { get; set; }
}
