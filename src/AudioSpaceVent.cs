/*
 * Service-locator component holding an open flag that starts closed; ToggleOpen sets it to the
 * given value rather than flipping it.
 */
using UnityEngine;

public class AudioSpaceVent : MonoBehaviour, IServiceLocatorComponent
{
    private bool _isOpen = false;

    public ServiceLocator MyServiceLocator { get; set; }

    public bool IsOpen => _isOpen;

    public void ToggleOpen(bool open)
    {
        _isOpen = open;
    }
}
