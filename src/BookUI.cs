/*
 * Runs the in-game book: opening and closing it with timed animator steps, and switching between
 * its pages while moving the highlight between their bookmarks. At start the main page becomes
 * current, every page is closed and the book is hidden. Opening activates the book, starts the
 * Open trigger, and opens the current page after a delay. Closing runs delayed steps that close
 * the page and then hide the book. Switching pages closes the old page, opens the new one and
 * plays a page-turn sound.
 */
using UnityEngine;
using UnityEngine.Events;

public class BookUI : MonoBehaviour, IServiceLocatorComponent, IStartable, IPlayAudio
{
    [ServiceLocatorComponent] private CursorManager _cursorManager;

    [SerializeField] private GameObject _book;
    [SerializeField] private GameObject _leftBookmarks;

    [Header("Pages")] 
    [SerializeField] private BookMainPage _mainPage;
    [SerializeField] private BookWarehousePage _warehousePage;
    [SerializeField] private BookOrderPage _orderPage;
    [SerializeField] private BookShopPage _shopPage;
    [SerializeField] private BookEventsPage _eventsPage;
    [SerializeField] private BookNugatPage _nugatPage;
    [SerializeField] private BookRecipesPage _recipePage;
    [SerializeField] private BookStatsPage _statsPage;
    [SerializeField] private EncyclopediaPage _encyclopediaPage;
    [SerializeField] private BookProgressTreePage _progressTreePage;

    [SerializeField] private ButtonSelector _mainPageBookMark;
    [SerializeField] private ButtonSelector _warehousePageBookMark;
    [SerializeField] private ButtonSelector _orderPageBookMark;
    [SerializeField] private ButtonSelector _shopPageBookMark;
    [SerializeField] private ButtonSelector _eventsPageBookMark;
    [SerializeField] private ButtonSelector _nugatPageBookMark;
    [SerializeField] private ButtonSelector _recipePageBookMark;
    [SerializeField] private ButtonSelector _statsPageBookMark;
    [SerializeField] private ButtonSelector _encyclopediaPageBookMark;
    [SerializeField] private ButtonSelector _progressTreePageBookMark;

    [SerializeField] private AudioPlayer _audioPlayerPageTurn;
    [SerializeField] private AudioSource _audioSourcePageTurn;
    [SerializeField] private AudioStorage _audioStoragePageTurn;

    [Header("Animations")] [SerializeField]
    private Animator _bookAnimator;
    
    [SerializeField] private TweenAnimationsContainer _openTweenAnimations;
    [SerializeField] private TweenAnimationsContainer _closeTweenAnimations;

    /// <summary>
    /// The page and bookmark that are shown now; OpenPage and the animation timers all rely on
    /// these two being set by CustomStart.
    /// </summary>
    private BaseBookPage _currentPage;
    private ButtonSelector _currentSelector;
    /// <summary>
    /// Callback given to the last PlayCloseAnimation; it stays stored until the next close
    /// animation replaces it.
    /// </summary>
    private UnityAction _onCloseBook;

    public ServiceLocator MyServiceLocator { get; set; }
    public GameObject MyObject => gameObject;
    public bool IsOpen { get; private set; }

    public void CustomStart()
    {
        _currentPage = _mainPage;
        _currentSelector = _mainPageBookMark;

        InitializePages();
    }

    private void InitializePages()
    {
        // The null-conditional calls allow any page to be left unassigned in the inspector.
        _mainPage?.ClosePage();
        _warehousePage?.ClosePage();
        _orderPage?.ClosePage();
        _shopPage?.ClosePage();
        _eventsPage?.ClosePage();
        _nugatPage?.ClosePage();
        _recipePage?.ClosePage();
        _statsPage?.ClosePage();
        _encyclopediaPage?.ClosePage();
        _progressTreePage?.ClosePage();

        // At startup no close callback has been stored yet, so this only resets IsOpen and hides
        // the book.
        CloseBook();
    }

    public void OpenBook()
    {
        IsOpen = true;
        _currentPage.OpenPage();
        
        // The cursor is activated only once the open delay has passed, not when the animation
        // starts.
        _cursorManager.ActivateCursor();

        _leftBookmarks?.SetActive(true);
    }

    public void CloseBook()
    {
        _onCloseBook?.Invoke();
        IsOpen = false;

        _book.SetActive(false);
    }

    private void DelayedClosePage()
    {
        _currentPage.ClosePage();
    }

    public void PlayOpenAnimation()
    {
        // Cancels timers still pending on this component, such as a CloseBook from a close
        // animation that is still running; otherwise the book could be hidden right after it
        // reopens.
        CancelInvoke();
        
        _book.SetActive(true);
        _bookAnimator.SetTrigger("Open");

        // The page content appears 0.9 seconds after the Open trigger.
        Invoke(nameof(OpenBook), 0.9f);
    }

    public void PlayCloseAnimation(UnityEngine.Events.UnityAction onCloseBook)
    {
        _onCloseBook = onCloseBook;

        _leftBookmarks?.SetActive(false);

        // Cancels a pending OpenBook so that a quick open followed by a close cannot reopen the
        // page.
        CancelInvoke();
        
        _bookAnimator.SetTrigger("Close");

        // The page closes at 0.3 seconds, while the animation is still running, and the book
        // object is hidden at 1.2 seconds; the callback runs inside CloseBook, just before hiding.
        Invoke(nameof(DelayedClosePage), 0.3f);
        Invoke(nameof(CloseBook), 1.2f);
    }
    
    /// <summary>
    /// The tween-based overloads play a stored sequence and report completion through the event;
    /// they use neither the animator nor the Invoke timers.
    /// </summary>
    public void PlayOpenAnimation(UnityEvent onEndAnimation)
    {
        TweenAnimationSequencePlayer tweenAnimationSequencePlayer = new TweenAnimationSequencePlayer();
        
        tweenAnimationSequencePlayer.PlaySequence(_openTweenAnimations.TweenAnimations, onEndAnimation);
    }

    public void PlayCloseAnimation(UnityEvent onEndAnimation)
    {
        TweenAnimationSequencePlayer tweenAnimationSequencePlayer = new TweenAnimationSequencePlayer();
        
        tweenAnimationSequencePlayer.PlaySequence(_closeTweenAnimations.TweenAnimations, onEndAnimation);
    }

    public void OpenMainPage()
    {
        OpenPage(_mainPage, _mainPageBookMark);
    }

    public void OpenWarehousePage()
    {
        OpenPage(_warehousePage, _warehousePageBookMark);
    }

    public void OpenOrderPage()
    {
        OpenPage(_orderPage, _orderPageBookMark);
    }

    public void OpenShopPage()
    {
        OpenPage(_shopPage, _shopPageBookMark);
    }

    public void OpenEventsPage()
    {
        OpenPage(_eventsPage, _eventsPageBookMark);
    }

    public void OpenNugatPage()
    {
        OpenPage(_nugatPage, _nugatPageBookMark);
    }

    public void OpenRecipePage()
    {
        OpenPage(_recipePage, _recipePageBookMark);
    }

    public void OpenStatsPage()
    {
        OpenPage(_statsPage, _statsPageBookMark);
    }

    public void OpenEncyclopediaPage()
    {
        OpenPage(_encyclopediaPage, _encyclopediaPageBookMark);
    }

    public void OpenProgressTreePage()
    {
        OpenPage(_progressTreePage, _progressTreePageBookMark);
    }

    private void OpenPage(BaseBookPage page, ButtonSelector buttonSelector)
    {
        // If any side is missing, nothing changes, not even the bookmark highlight.
        if (_currentPage == null || page == null || _currentSelector == null || buttonSelector == null)
        {
            return;
        }

        _currentSelector.SetSelecting(false);
        _currentSelector = buttonSelector;
        _currentSelector.SetSelecting(true);

        // Opening the page that is already current closes it and opens it again, and still plays
        // the sound.
        _currentPage.ClosePage();
        page.OpenPage();
        _currentPage = page;

        ((IPlayAudio)this).PlayAudio(_audioPlayerPageTurn, _audioSourcePageTurn, _audioStoragePageTurn);
    }
}
