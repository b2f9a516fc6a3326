/*
 * Unity component that holds a list of TargetsForAnimation entries set in the Inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationsContainer : MonoBehaviour
{

    [SerializeField]
    private List<TargetsForAnimation> _targetsForAnimation;

    /// <summary>
    /// Returns the serialized list itself, not a copy, so any changes callers make show up here.
    /// </summary>
    public List<TargetsForAnimation> TargetForAnimation => _targetsForAnimation;

 }
