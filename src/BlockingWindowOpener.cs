using System;
using UnityEngine;

/// <summary>
/// Opens one window at a time and holds the player's input while it is open. The window opens
/// only while nothing else holds the player; otherwise the created window stays null. Releasing
/// the hold from outside (the player cancelling) closes a window the manager may close.
/// UnblockPlayer closes the window and gives control back.
/// </summary>
public class BlockingWindowOpener<T> where T : MonoBehaviour, IWindow
{
    private WindowManager _windowManager;
    private PlayerInputBlocker _playerInputBlocker;
    private CursorManager _cursorManager;
    private CrosshairManager _crosshairManager;
    private InputBlockerSettings _settings;
    private T _createdWindow;
    private bool _isBlocking;
    private bool _cursorActivated;
    private bool _crosshairHidden;

    /// <summary>
    /// Runs when a window has opened and the player is held.
    /// </summary>
    public event Action OnStart;
    /// <summary>
    /// Runs when the player is given control back.
    /// </summary>
    public event Action OnEnd;

    public void OnOpenWindow(T windowPrefab, out T createdWindow, PlayerState playerState = null)
    {
        createdWindow = null;
        if (_isBlocking || windowPrefab == null || !TryFindServices())
            return;

        if (_playerInputBlocker != null && ((IBlocker)_playerInputBlocker).IsBlocked)
            return;

        createdWindow = _windowManager.CreateWindow(windowPrefab).GetComponent<T>();
        _createdWindow = createdWindow;
        _isBlocking = true;

        if (_playerInputBlocker != null)
        {
            _settings = new InputBlockerSettings(this, playerState, OnHoldReleased);
            _playerInputBlocker.Block(_settings);
        }

        _cursorActivated = createdWindow.ShouldActivateCursor && _cursorManager != null;
        if (_cursorActivated)
            _cursorManager.ActivateCursor();

        _crosshairHidden = createdWindow.ShouldDeactivateCrosshair && _crosshairManager != null;
        if (_crosshairHidden)
            _crosshairManager.ToggleCrosshair(false);

        OnStart?.Invoke();
    }

    /// <summary>
    /// Closes the window if it is still open, releases the hold and runs OnEnd. Calls after the
    /// first do nothing, so the window's own back action may call this again.
    /// </summary>
    public void UnblockPlayer()
    {
        if (!_isBlocking)
            return;

        _isBlocking = false;
        T window = _createdWindow;
        _createdWindow = null;

        if (_playerInputBlocker != null)
            _playerInputBlocker.TryUnblock(this);

        if (_cursorActivated)
            _cursorManager.DeactivateCursor();
        if (_crosshairHidden)
            _crosshairManager.ToggleCrosshair(true);

        if (window != null)
            _windowManager.DeleteWindow(window);

        OnEnd?.Invoke();
    }

    /// <summary>
    /// The hold was released from outside: a window the manager may not close keeps the player
    /// held until its own buttons close it.
    /// </summary>
    private void OnHoldReleased()
    {
        if (!_isBlocking)
            return;

        if (_createdWindow != null && !_createdWindow.CanBeClosedByManager)
        {
            _playerInputBlocker.Block(_settings);
            return;
        }

        UnblockPlayer();
    }

    private bool TryFindServices()
    {
        SceneServiceLocator sceneLocator = SceneServiceLocator.Instance;
        if (sceneLocator == null)
            return false;

        if (_windowManager == null)
            sceneLocator.TryGetServiceLocatorComponent(out _windowManager, false, true);
        if (_playerInputBlocker == null)
            sceneLocator.TryGetServiceLocatorComponent(out _playerInputBlocker, false, true);
        if (_cursorManager == null)
            sceneLocator.TryGetServiceLocatorComponent(out _cursorManager, false, true);
        if (_crosshairManager == null)
            sceneLocator.TryGetServiceLocatorComponent(out _crosshairManager, false, true);

        return _windowManager != null;
    }
}
