/*
 * Base for a book page. Open and close toggle the serialized page object, and subclasses add their
 * own work around these base calls.
 */
using UnityEngine;

public abstract class BaseBookPage : MonoBehaviour, IServiceLocatorComponent
{
    public ServiceLocator MyServiceLocator { get; set; }

    [SerializeField] private GameObject _pageObject;

    public virtual void OpenPage()
    {
        _pageObject.SetActive(true);
    }

    public virtual void ClosePage()
    {
        _pageObject.SetActive(false);
    }
}
