/*
 * Service-locator component that starts and stops one assigned ParticleSystem on request.
 */
using UnityEngine;

public class ParticleCreator : MonoBehaviour, IServiceLocatorComponent, IStartable
{
    public ParticleSystem ParticleToLaunch;
    
    public ServiceLocator MyServiceLocator { get; set; }

    /// <summary>
    /// Empty hook; subclasses can override it for their own setup.
    /// </summary>
    public virtual void CustomStart()
    {}

    public void LaunchParticle()
    {
        ParticleToLaunch.Play();
    }

    public void StopParticle()
    {
        ParticleToLaunch.Stop();
    }
}
