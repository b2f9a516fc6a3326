using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks the player a yes/no question on the modal panel, holding the player's input with the
/// cursor shown meanwhile. An answer closes the panel, then runs that answer's action; releasing
/// the hold from outside (the player cancelling) answers no.
/// </summary>
public class ModalWindowManager : MonoBehaviour, IServiceLocatorComponent, ILogger
{
    [SerializeField] private GameObject _modalWindow;
    [SerializeField] private TextMeshProUGUI _title;
    [SerializeField] private TextMeshProUGUI _description;
    [SerializeField] private Button _yesButton;
    [SerializeField] private Button _noButton;

    [ServiceLocatorComponent] private CursorManager _cursorManager;

    private PlayerInputBlocker _playerInputBlocker;
    private Action _onNo;
    private bool _hideCursorAfter;

    public ServiceLocator MyServiceLocator { get; set; }
    public ObbeRelLogger.Logger Logger { get; set; }

    /// <summary>
    /// A new question replaces one still open; the old one's actions are dropped.
    /// </summary>
    public void CreateModalWindowYesNo(Action onYes, Action onNo, string title, string description = "")
    {
        _title.text = title;
        if (_description != null)
            _description.text = description ?? string.Empty;

        _yesButton.onClick.RemoveAllListeners();
        _yesButton.onClick.AddListener(() => Answer(onYes));
        _noButton.onClick.RemoveAllListeners();
        _noButton.onClick.AddListener(() => Answer(onNo));
        _onNo = onNo;

        if (!_modalWindow.activeSelf)
            HoldPlayer();
        _modalWindow.SetActive(true);

        ((ILogger)this).TryRegisterLogger();
        Logger?.Log(ObbeRelLogger.LogType.Log, "Modal Window", this, title);
    }

    /// <summary>
    /// The cursor is hidden again after the answer only if the player was playing when asked.
    /// </summary>
    private void HoldPlayer()
    {
        if (_playerInputBlocker == null && SceneServiceLocator.Instance != null)
            SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out _playerInputBlocker, false, true);

        _hideCursorAfter = _playerInputBlocker == null || !((IBlocker)_playerInputBlocker).IsBlocked;
        if (_playerInputBlocker != null)
            _playerInputBlocker.Block(new InputBlockerSettings(this, onCancelAction: OnHoldReleased));
        if (_cursorManager != null)
            _cursorManager.ActivateCursor();
    }

    private void OnHoldReleased()
    {
        Answer(_onNo);
    }

    private void Answer(Action action)
    {
        if (!_modalWindow.activeSelf)
            return;

        _modalWindow.SetActive(false);
        if (_playerInputBlocker != null)
            _playerInputBlocker.TryUnblock(this);
        if (_hideCursorAfter && _cursorManager != null)
            _cursorManager.DeactivateCursor();

        action?.Invoke();
    }
}
