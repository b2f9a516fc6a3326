/*
 * Once a second, sphere-casts ahead of the object and performs the door action on each hit object
 * whose service locator holds door info.
 */
using UnityEngine;
public class TestDoorOpener : MonoBehaviour, IServiceLocatorComponent, IStartable
{
    public ServiceLocator MyServiceLocator { get; set; }

  

    public void CustomStart()
    {
        // The polling loop runs only after CustomStart is called.
        StartCoroutine(DoorOpeningCoor());
    }

    System.Collections.IEnumerator DoorOpeningCoor()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            // Casts a radius-1 sphere 1 unit along forward; hits without an ItemDetectable are
            // skipped.
            foreach (RaycastHit target in Physics.SphereCastAll(transform.position, 1, transform.forward, 1))
            {
                if (target.transform.TryGetComponent(out ItemDetectable detectable))
                {
                    if (detectable.MyServiceLocator.TryGetServiceLocatorComponent(out DoorInfo info, callInitInterfaces: true, searchRecursively: true))
                    {
                        if (detectable.MyServiceLocator.TryGetServiceLocatorComponent(out OpenCloseDoorAction openDoorAction, callInitInterfaces: false, searchRecursively: true))
                        {
                            // This object's own locator is passed for all three arguments.
                            openDoorAction.Perform(MyServiceLocator, MyServiceLocator, MyServiceLocator);
                        }
                    }
                }
            }
        }


    }
}
