/*
 * Holds an array of tween animations set in the inspector for other components.
 */
using UnityEngine;

public class TweenAnimationsContainer : MonoBehaviour
{
    [SerializeField] private BaseTweenAnimation[] _tweenAnimations;
    public BaseTweenAnimation[] TweenAnimations => _tweenAnimations;
}
