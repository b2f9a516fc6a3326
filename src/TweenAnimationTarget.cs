/*
 * Exposes its transform through the service locator as an animation target.
 */
using UnityEngine;

public class TweenAnimationTarget : MonoBehaviour, IServiceLocatorComponent
{
    public ServiceLocator MyServiceLocator { get; set; }
    public Transform MyTransform => transform;
}
