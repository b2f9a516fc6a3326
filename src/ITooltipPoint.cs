/*
 * Contract for a point with an update hook; TooltipPoint returns its transform's world position
 * and implements the hook as a no-op.
 */
using UnityEngine;

public interface ITooltipPoint
{
    public void UpdatePosition();
    public Vector3 Point { get; }
}


public class TooltipPoint : MonoBehaviour, ITooltipPoint, IServiceLocatorComponent
{
    public ServiceLocator MyServiceLocator { get; set; }


    public Vector3 Point => gameObject.transform.position;

    public void UpdatePosition()
    {
        
    }
}
