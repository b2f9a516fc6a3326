using UnityEngine;


public interface ITooltipPoint
{
    Vector3 Point { get; }
    void UpdatePosition();
}


public class TooltipPoint : MonoBehaviour, ITooltipPoint, IServiceLocatorComponent
{
    public ServiceLocator MyServiceLocator { get; set; }


    /// <summary>
    /// Reads the live transform, so UpdatePosition has nothing to refresh.
    /// </summary>
    public Vector3 Point => gameObject.transform.position;

    public void UpdatePosition()
    {
        
    }
}
