/*
 * Runs a design mode around a dedicated Cinemachine camera. StartUse snaps that camera to its
 * start position, looks up the local player's input blocker, interactable selector and controller,
 * subscribes to the cancel input, opens the window and raises camera priority. While _inUse,
 * Update raycasts under the mouse to highlight one element at a time and turns controller movement
 * into camera dolly and object rotation. CalculateSpace tracks the space cost and whether anything
 * changed. OnBack either cancels the held or selected element or exits, going through a yes/no
 * modal when there are changes. Subclasses supply spawning, rotation, saving and window handling.
 */
using System;
using BELMETO.VirtualControllers;
using Cinemachine;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using I2.Loc;

public abstract class BaseDesignController : MonoBehaviour, IServiceLocatorComponent, ILogger
{
    public ServiceLocator MyServiceLocator { get; set; }
    [field: ServiceLocatorComponent(true, false)] public ObbeRelLogger.Logger Logger { get; set; }

    [ServiceLocatorComponent(true, false)] protected DesignerManager _designManager;
    [ServiceLocatorComponent(true, false)] protected WindowManager _windowManager;
    [ServiceLocatorComponent(true, false)] protected CrosshairManager _crosshairManager;
    [ServiceLocatorComponent(true, false)] protected PlayerManager _playerManager;
    [ServiceLocatorComponent(true, false)] protected CursorManager _cursorManager;
    [ServiceLocatorComponent(true, false)] protected ItemInteractionTooltipManager _tooltipManager;
    [ServiceLocatorComponent(true, false)] protected ReputationManager _reputationManager;
    [ServiceLocatorComponent(true, false)] protected NotificationsSystem _notificationsSystem;
    [ServiceLocatorComponent(true, false)] protected ModalWindowManager _modalWindowManager;

    /// <summary>
    /// Applied only in StartUse, where the camera's local position is snapped to it.
    /// </summary>
    [SerializeField] private Vector3 _cameraStartPosition = new Vector3(0, 1.5f, -0.5f);
    [SerializeField] protected CinemachineVirtualCameraBase _cameraBrain;
    /// <summary>
    /// The X, Y and Z values hold the camera's target local position. MoveCamera steps X and Z
    /// together, and ChangeCameraHeight steps Y.
    /// </summary>
    [SerializeField] private ReferenceValue<float> _cameraClampedX;
    [SerializeField] private ReferenceValue<float> _cameraClampedY;
    [SerializeField] private ReferenceValue<float> _cameraClampedZ;

    [Space(10), SerializeField] protected Vector3 _groundLevel;
    [SerializeField] protected LayerMask _layerMask;
    [SerializeField] protected int _maxSpaceCost;
    [SerializeField] protected LocalizedString _maxSpace;
    [SerializeField] protected LocalizedString _title;
    [SerializeField] protected LocalizedString _description;

    /// <summary>
    /// When true, Update still raycasts but skips camera movement and rotation. StartUse resets it
    /// to false.
    /// </summary>
    public bool BlockMovement;
    /// <summary>
    /// Invoked after every CalculateSpace call, including calls that bring the cost back to zero.
    /// </summary>
    public Action RefreshBar;

    protected InteractableSelector _playerInteractableSelector;
    protected BaseDesignElement _currentElement;
    protected BaseDesignElement _selectedElement;
    protected bool _inUse;
    protected bool _changed;
    
    protected int _currentSpaceCost;

    public int MaxSpaceCost => _maxSpaceCost;
    public int CurrentSpaceCost => _currentSpaceCost;
    public Vector3 GroundLevel => _groundLevel;
    public BaseDesignElement SelectedElement => _selectedElement;
    /// <summary>
    /// True while an element is held through SetCurrentElement. This stops raycast selection in
    /// CheckRay and makes PauseEnd return early.
    /// </summary>
    public bool IsElementTaking => (_currentElement != null);

    protected PlayerInputBlocker _playerInputBlocker;
    protected IVirtualController _controller;

    private float _newHeight;
    private float _newDistance;

    /// <summary>
    /// Each flag is set while its tween runs and cleared in that tween's OnComplete. Starting the
    /// other tween kills this one, so its flag is cleared by hand.
    /// </summary>
    private bool _changingHeight;
    private bool _changingDistance;
    /// <summary>
    /// Set while the exit modal is open, so repeated cancel input does not open a second modal.
    /// </summary>
    private bool _exitWindow;

    private void Start()
    {
        ((ILogger)this).TryRegisterLogger();
    }

    protected virtual void Update()
    {
        if (!_inUse)
        {
            return;
        }

        CheckRay();

        // Only the x and z axes drive the camera; y is ignored.
        if (_controller.DesignMovement.x == 0 && _controller.DesignMovement.z == 0)
        {
            return;
        }

        if (!BlockMovement)
        {
            // Normalizing makes the two axes share one unit length. For example, input (3, 0, 4)
            // gives z 0.8 for the camera and x 0.6 for rotation.
            MoveCamera(_controller.DesignMovement.normalized.z);
            RotateDesignObject(_controller.DesignMovement.normalized.x);
        }
    }

    protected virtual void CheckRay()
    {
        if (_currentElement != null)
        {
            return;
        }

        if(_inUse == false)
        {
            return;
        }

        // Deselects while the pointer is over UI, so a highlight does not stay on an element
        // hidden behind a window.
        if (EventSystem.current.IsPointerOverGameObject())
        {
            DeselectElement();
            return;
        }

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // The bool result is ignored. When nothing is hit within 100 units, the default hit has a
        // null collider, and the next check handles that case.
        Physics.Raycast(ray, out var hit, 100f, _layerMask);

        if (hit.collider == null)
        {
            DeselectElement();
            return;
        }

        if (hit.collider.TryGetComponent(out BaseDesignElement baseDesignElement))
        {
            // Returning here avoids deselecting and reselecting the same element every frame,
            // which would call StartUse on it repeatedly.
            if (baseDesignElement == _selectedElement)
            {
                return;
            }

            DeselectElement();
            SelectElement(baseDesignElement);
        }
        else
        {
            DeselectElement();
        }
    }
    /// <summary>
    /// Does nothing while another element is selected. CheckRay always deselects first, so the new
    /// element is taken.
    /// </summary>
    protected virtual void SelectElement(BaseDesignElement baseDesignElement)
    {
        if (_selectedElement != null)
        {
            return;
        }
        _selectedElement = baseDesignElement;
        _selectedElement.SetHighlight(true);
        _selectedElement.StartUse();
    }

    protected virtual void DeselectElement()
    {
        if (_selectedElement == null)
        {
            return;
        }

        _selectedElement.SetHighlight(false);
        _selectedElement.Unsubscripted();
        _selectedElement = null;
    }


    /// <summary>
    /// Any positive priority activates the camera object. StartUse and PauseBegin use 11, and
    /// PauseEnd uses 0, which also deactivates it.
    /// </summary>
    public virtual void SetDesignCameraPriority(int priority)
    {
        _cameraBrain.Priority = priority;
        _cameraBrain.gameObject.SetActive(priority > 0);
    }
    
    /// <summary>
    /// The input is scaled by a tenth, so z 0.8 adds 0.08 to both the X and Z targets. The camera
    /// then tweens there over 0.2 s. Calls made during the tween are dropped, so held input moves
    /// the camera in 0.2 s steps.
    /// </summary>
    private void MoveCamera(float zValue)
    {
        if (_changingDistance)
        {
            return;
        }

        _changingDistance = true;

        _cameraClampedZ.Value += zValue / 10;
        _cameraClampedX.Value += zValue / 10;

        // DOKill stops a running height tween before its OnComplete runs, so its flag is cleared
        // here instead.
        _cameraBrain.transform.DOKill();
        _changingHeight = false;

        _cameraBrain.transform.DOLocalMove(new Vector3(_cameraClampedX.Value, _cameraBrain.transform.localPosition.y, _cameraClampedZ.Value), 0.2f)
            .SetEase(Ease.Linear)
            .OnComplete(() => { _changingDistance = false; });
    }


    public void CloneElement(BaseDesignElement elementToClone)
    {
        BaseDesignElement baseDesignElement = SpawnCloneElement(elementToClone);

        if (baseDesignElement == null)
        {
            return;
        }
    }

    /// <summary>
    /// Returns null in the base class, so CloneElement does nothing unless a subclass spawns an
    /// element.
    /// </summary>
    protected virtual BaseDesignElement SpawnCloneElement(BaseDesignElement elementToClone)
    {
        return null;
    }

    public void ChangeCameraHeight(float value)
    {
        if (_changingHeight)
        {
            return;
        }

        _changingHeight = true;

        // Unlike MoveCamera, the value is added to the Y target without scaling.
        _cameraClampedY.Value += value;

        _cameraBrain.transform.DOKill();
        _changingDistance = false;

        _cameraBrain.transform.DOLocalMoveY(_cameraClampedY.Value, 0.2f)
            .SetEase(Ease.Linear)
            .OnComplete(() => { _changingHeight = false; });
    }

    public virtual void RotateDesignObject(float angle)
    {
    }

    public virtual void StartUse()
    {

        _cameraBrain.transform.DOKill();
        // The zero-duration tweens snap the camera. Each OnComplete copies the resulting local
        // coordinate into its clamped value, so later steps start from the start position.
        _cameraBrain.transform.DOLocalMoveY(_cameraStartPosition.y, 0).OnComplete(() =>
        {
            _cameraClampedY.Value = _cameraBrain.transform.localPosition.y;
        });
        _cameraBrain.transform.DOLocalMoveZ(_cameraStartPosition.z, 0)
            .OnComplete(() => { _cameraClampedZ.Value = _cameraBrain.transform.localPosition.z; });
        _cameraBrain.transform.DOLocalMoveX(_cameraStartPosition.x, 0)
            .OnComplete(() => { _cameraClampedX.Value = _cameraBrain.transform.localPosition.x; });

        // Each lookup runs only until the component is found, and the result is cached for later
        // sessions.
        if (_playerInputBlocker == null)
        {
            _playerManager.LocalPlayer.TryGetServiceLocatorComponent(out _playerInputBlocker);
        }

        if (_playerInteractableSelector == null)
        {
            _playerManager.LocalPlayer.TryGetServiceLocatorComponent(out _playerInteractableSelector);
        }

        if (_controller == null)
        {
            _playerManager.LocalPlayer.TryGetServiceLocatorComponent(out _controller);
        }

        if (_playerInteractableSelector != null)
        {
            // The selector is blocked with this controller as the key, and StopUse unblocks it
            // with the same key.
            _playerInteractableSelector.Block(this);
        }

        if (_controller != null)
        {
            _controller.DesignCancel += OnBack;
        }

        // Each session starts with zero cost and no changes, so an immediate exit skips the modal.
        _currentSpaceCost = 0;
        _changed = false;
        CreateWindow();
        SetDesignCameraPriority(11);
        BlockMovement = false;
        _inUse = true;

        _designManager.StartDesign();
    }

    /// <summary>
    /// The value is a signed delta. For example, +3 then -3 returns the cost to 0, which clears
    /// _changed so that exiting needs no confirmation.
    /// </summary>
    public void CalculateSpace(int value)
    {
        _currentSpaceCost += value;
        RefreshBar?.Invoke();
        
        if(_currentSpaceCost == 0)
        {
            _changed = false;
            return;
        }

        _changed = true;
    }

    /// <summary>
    /// Subscribed to the controller's DesignCancel event between StartUse and StopUse.
    /// </summary>
    public virtual void OnBack()
    {
        if (_exitWindow)
        {
            return;
        }

        // The first cancel drops the held or selected element. Exiting happens only when neither
        // is present.
        if(_currentElement == null && _selectedElement == null)
        {
            CreateExitModalWindow();
        }
        else
        {
            CancelElement();
        }
    }

    protected void CreateExitModalWindow()
    {
        if(_changed == false)
        {
            StopUse();
            return;
        }

        // Choosing yes calls StopUse, and choosing no clears _exitWindow so that cancel works
        // again.
        _modalWindowManager.CreateModalWindowYesNo(StopUse, DisableExitModalWindow, _title, _description);
        _exitWindow = true;
    }

    protected void DisableExitModalWindow()
    {
        _exitWindow = false;
    }

    public virtual void StopUse()
    {
        if(_playerInteractableSelector != null)
        {
            _playerInteractableSelector.Unblock(this);
        }

        if (_controller != null)
        {
            _controller.DesignCancel -= OnBack;
        }

        _inUse = false;
        _exitWindow = false;
        _designManager.EndDesign();
    }


    /// <summary>
    /// Pairs with PauseEnd: PauseBegin hides the crosshair and raises the design camera, and
    /// PauseEnd restores both.
    /// </summary>
    protected void PauseBegin()
    {
        _crosshairManager.ToggleCrosshair(false);
        SetDesignCameraPriority(11);
    }

    public virtual void Save(string newName)
    {
    }

    public virtual void CreateWindow()
    {
    }

    public virtual void DeleteWindow()
    {
    }

    protected void PauseEnd()
    {
        // While an element is held, the design view stays open.
        if (IsElementTaking)
        {
            return;
        }

        DeleteWindow();
        _crosshairManager.ToggleCrosshair(true);
        SetDesignCameraPriority(0);
    }
    /// <summary>
    /// Marks the session as changed, since an element is being placed. Dropping the selection
    /// reference hands control from hover selection to the held element.
    /// </summary>
    public virtual void SetCurrentElement(BaseDesignElement newElement)
    {
        _changed = true;
        _currentElement = newElement;
        _selectedElement = null;
    }
    
    protected virtual void CancelElement()
    {
        if(_currentElement == null && _selectedElement == null)
        {
            return;
        }

        // The held element takes precedence over the hovered selection.
        BaseDesignElement elementToCancel = _currentElement == null ? _selectedElement as BaseDesignElement : _currentElement as BaseDesignElement;
        // The held reference is cleared before DestroySelf runs, so IsElementTaking is already
        // false during and after the destruction.
        ClearCurrentElement();
        elementToCancel.DestroySelf();
    }

    public virtual void ClearCurrentElement()
    {
        if(_currentElement == null)
        {
            return;
        }
        _currentElement = null;
    }


    public int GetPlayerReputationLevel()
    {
        return _reputationManager.ReputationLevel;
    }

    protected void SetGroundHeight(float newHeight)
    {
        // Only the Y component is replaced; X and Z keep their serialized values.
        _groundLevel = new Vector3(_groundLevel.x, newHeight, _groundLevel.z);
    }

    public virtual bool TryConnectIngredientToDesignTable(Ingredient ingredient)
    {
        return false;
    }

    /// <summary>
    /// Only shows the warning; the space limit itself is not checked here.
    /// </summary>
    public void IsMaxSpace()
    {
        _notificationsSystem.SendCenterNotification(_maxSpace, NotificationType.Warning);
    }

    public bool Enabled { get; }
}
