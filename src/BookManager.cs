/*
 * Opens and closes the local player's book UI in response to the virtual controller's open and
 * close events. CustomStart subscribes to those events and caches the player's book, state
 * machine, interactable selector and input blocker. TryOpenBook checks its gates before calling
 * OpenBook, which hides the held item and outline volume, blocks interaction, places the book
 * according to the camera's field of view, hides the main canvas and pushes an input state whose
 * cancel action is CloseBook. CloseBook reverses these steps and records a book stat; the held
 * item, selector and outline come back only after the close animation ends.
 */
using BELMETO.VirtualControllers;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(AudioPlayer))]
public class BookManager : MonoBehaviour, IServiceLocatorComponent, IManager, IStartable, IPlayAudio
{
    [ServiceLocatorComponent] private PlayerManager _playerManager;
    [ServiceLocatorComponent] private CursorManager _cursorManager;
    [ServiceLocatorComponent] private WindowManager _windowManager;
    [ServiceLocatorComponent] private UIAudioSource _UIAudioSource;
    [ServiceLocatorComponent] private TutorialManager _tutorialManager;
    [ServiceLocatorComponent] private StatsManager _statsManager;
    private AudioPlayer _audioPlayer;


    private PlayerInputBlocker _playerInputBlocker;
    private BookUI _book;

    private IVirtualController _virtualController;
    private InteractableSelector _playerInteractableSelector;

    [SerializeField] private AnimationCurve _fovZPositionCurve;
    [SerializeField] private AudioEventVariant _openBookEventVariant;
    [SerializeField] private AudioEventVariant _closeBookEventVariant;
    [SerializeField] private GameObject _outlineVolume;

    [SerializeField] private ActionStat _bookActionStat;

    private PlayerCameraServiceLocator _playerCameraServiceLocator;
    private PlayerStateMachine _stateMachine;
    private InteractableSelector _interactableSelector;

    public ServiceLocator MyServiceLocator { get; set; }
    public bool IsOpen { get; private set; }

    private void Start()
    {
        // Taken from the AudioPlayer that RequireComponent guarantees on this object.
        _audioPlayer = GetComponent<AudioPlayer>();
    }

    public void CustomStart()
    {
        // The event handlers are subscribed only when the local player has a virtual controller.
        // The components cached below are dereferenced later by TryOpenBook and OpenBook.
        if (_playerManager.LocalPlayer.TryGetServiceLocatorComponent(out _virtualController))
        {
            _virtualController.OnOpenBookPerformed += TryOpenBook;
            _virtualController.OnCloseBookPerformed += TryCloseBook;
        }

        _playerManager.LocalPlayer.TryGetServiceLocatorComponent(out _book);
        _playerManager.LocalPlayer.TryGetServiceLocatorComponent(out _stateMachine);
        _playerManager.LocalPlayer.TryGetServiceLocatorComponent(out _interactableSelector);
        _playerManager.LocalPlayer.TryGetServiceLocatorComponent(out _playerInputBlocker);
    }

    public void TryOpenBook()
    {
        // Opening requires the tutorial to allow it, the player to be in PlayerMoveState, and
        // neither input nor the selector to be blocked. The book's own IsOpen, not this manager's,
        // prevents reopening.
        if (_book == null || !_tutorialManager.CanOpenBook || _stateMachine.CurrentState is not PlayerMoveState || ((IBlocker)_playerInputBlocker).IsBlocked || _interactableSelector.Blocked)
            return;
        
        if(!_book.IsOpen)
            OpenBook();
    }

    public void TryCloseBook()
    {
        if (_book == null)
            return;

        // Closing does not call CloseBook directly; it asks the input blocker to release this
        // owner. CloseBook is reached only through the onCancelAction registered in OpenBook.
        if (_book.IsOpen)
            _playerInputBlocker.TryUnblock(this);
    }

    private void OpenBook()
    {
        if (_playerInputBlocker == null)
            _playerManager.LocalPlayer.TryGetServiceLocatorComponent(out _playerInputBlocker);

        // Any queued blocker, whether from this book or another system, prevents opening.
        if (_playerInputBlocker.BlockersQueue.Count != 0)
            return;

        if (_playerManager.LocalPlayer.TryGetServiceLocatorComponent(out PlayerQuickAccessItemsBar playerInventory))
            playerInventory.ToggleItemOnCurrentSlot(false);

        ToggleOutlineVolume(false);

        if (_playerInteractableSelector == null)
            _playerManager.LocalPlayer.TryGetServiceLocatorComponent(out _playerInteractableSelector);

        if (_playerInteractableSelector != null)
            _playerInteractableSelector.Block(this);

        if (_playerManager.LocalPlayer.TryGetServiceLocatorComponent(out _playerCameraServiceLocator, true))
        {
            var currentFOV = _playerCameraServiceLocator.Camera.m_Lens.FieldOfView;
            // The curve's input is the camera's current field of view and its output is the book's
            // local Z. Only Z changes; X and Y are kept.
            var finalZPosition = _fovZPositionCurve.Evaluate(currentFOV);
            _book.transform.localPosition = new Vector3(_book.transform.localPosition.x, _book.transform.localPosition.y, finalZPosition);
        }

        _windowManager.ToggleMainCanvas(false);

        // Registers this manager as the owner, switches input to PlayerInputBookState and stores
        // CloseBook as the cancel action.
        InputBlockerSettings settings = new(this, new PlayerInputBookState(_playerInputBlocker.InputManager), onCancelAction: CloseBook);
        _playerInputBlocker.Block(settings);

        UnityEvent activateCursor = new UnityEvent();
        activateCursor.AddListener(() => _cursorManager.ActivateCursor());

        IsOpen = true;
        _book.PlayOpenAnimation();
        

        ((IPlayAudio)this).PlayOneShot(_audioPlayer, _UIAudioSource.AudioSource, _openBookEventVariant);
    }

    private void ToggleOutlineVolume(bool toggle)
    {
        _outlineVolume.SetActive(toggle);
    }

    private void CloseBook()
    {
        _cursorManager.DeactivateCursor();
        _windowManager.ToggleMainCanvas(true);
        // The stat is optional; when it is unset, closing records nothing.
        if(_bookActionStat != null)
        _statsManager.AddStat(_bookActionStat);

        IsOpen = false;

        ((IPlayAudio)this).PlayOneShot(_audioPlayer, _UIAudioSource.AudioSource, _closeBookEventVariant);
        // The selector, held item and outline are restored in the animation callback, so
        // interaction stays blocked until the book has finished closing. Stopping all audio there
        // also cuts any remaining book sounds.
        _book.PlayCloseAnimation(() =>
        {
            _audioPlayer.StopAll();
            ToggleOutlineVolume(true);

            if (_playerInteractableSelector != null)
                _playerInteractableSelector.Unblock(this);

            if (_playerManager.LocalPlayer.TryGetServiceLocatorComponent(out PlayerQuickAccessItemsBar playerInventory))
                playerInventory.ToggleItemOnCurrentSlot(true);
        });
    }
}
