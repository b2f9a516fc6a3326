/*
 * Pickup that unlocks the book. UseBook sets the tutorial flag, asks BookManager to open the book
 * and destroys this object after 0.1 seconds.
 */
using UnityEngine;

public class Book : MonoBehaviour, IServiceLocatorComponent
{
    public ServiceLocator MyServiceLocator { get; set; }

    [ServiceLocatorComponent] private TutorialManager _tutorialManager;
    [ServiceLocatorComponent] private BookManager _bookManager;

    public void UseBook()
    {
        _tutorialManager.CanOpenBook = true;

        _bookManager.TryOpenBook();

        Destroy(gameObject, 0.1f);
    }
}
