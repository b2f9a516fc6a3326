/*
 * Adds to Machine a way to fire one Animator trigger set in the inspector.
 */
using UnityEngine;

public class KrzysMachine : Machine
{
    [Space(10f)] [Header("Krzyś Settings")] [SerializeField]
    private Animator _animator;

    [SerializeField] private string _triggerName;

    /// <summary>
    /// Needs _animator assigned, or this call throws.
    /// </summary>
    public void StartAnimation() => _animator.SetTrigger(_triggerName);
}
