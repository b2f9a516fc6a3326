/*
 * An abstract base for objects that a player picks up in a design mode, drags across a horizontal
 * ground plane, rotates and places, with a colored outline that shows whether the current spot is
 * valid. Awake connects the object to the scene service locator and gets the local player's
 * virtual controller. StartUse subscribes to the first-interaction and clone events, and selecting
 * swaps those handlers for place, rotate and snap handlers. While _inUse is set, Update moves or
 * rotates the object each frame from the controller's design-mouse input. Subclasses decide
 * validity through CanBePlaced, and StopUse and OnDestroy remove every handler.
 */
using BELMETO.VirtualControllers;
using Rewired;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.InputSystem;
using DG.Tweening;
using System;
using EPOOutline;

public abstract class BaseDesignElement : MonoBehaviour,IServiceLocatorComponent
{
    public ServiceLocator MyServiceLocator { get; set; }


    [ServiceLocatorComponent(true, false)]
    protected PlayerManager _playerManager;
    [ServiceLocatorComponent(true, false)]
    protected GamepadCursorManager _gamepadCursorManager;
    [ServiceLocatorComponent(true, false)]
    protected CursorManager _cursorManager;

    [Header("References")]
    //This component will highlight the object to show some info
    [SerializeField] protected Outlinable _outline;
    /// <summary>
    /// Points from which subclasses cast downward to test placement;
    /// ChocolateDesignShape.OverChocolate requires every one of them to hit.
    /// </summary>
    [SerializeField] protected Transform[] _raycastPoints;

    [Header("Settings")]
    //Layer mask of the things that can be placed
    [SerializeField] protected LayerMask _layerMask;
    //Angle that can be rotated
    [SerializeField] protected float _rotateAngle = 45f;
    /// <summary>
    /// When true, SnapToGrid returns at once, here and in the ChocolateDesignShape override.
    /// </summary>
    [SerializeField] protected bool _cantSnap;

    //If the object is in use (controlled by player)
    protected bool _inUse;
    //Angle of the object
    protected float _angle;
    //Distance between position of player and position of the object when picking up
    protected Vector3 _offset;
    //Reference to the controller
    protected BaseDesignController _designController;
    //Reference to the UI of the element
    private BaseDesignElementUI _designElementUI;
    //Virtual Controller
    protected IVirtualController _controller;
    //bool for state if is it rotating
    private bool _isRotating;
    public Action OnControllingStarted { get; set; }
    public Action OnControllingFinished { get; set; }
    public Action OnControllingInterrupted { get; set; }
    public Action OnPlayerUnlocked { get; set; }

    private void Awake()
    {
        // Connects only when no locator was assigned earlier, so an existing assignment is kept.
        if (MyServiceLocator == null)
            SceneServiceLocator.Instance.ConnectObject(transform);
        _outline.enabled = false;
        _outline.OutlineParameters.Color = Color.green;

        // Reads _playerManager right after the connection step above, so it has to be filled by
        // then.
        if (_controller == null)
            _playerManager.LocalPlayer.TryGetServiceLocatorComponent<IVirtualController>(out _controller);
    }

    public virtual void Update()
    {
        // Nothing moves until a subclass sets _inUse when the element is selected.
        if (!_inUse) return;
        if (_controller == null)
            return;

        // Turns the outline back on if something switched it off while the element is held.
        if (!_outline.enabled)
            SetHighlight(true);
        // The color is recomputed every frame; the base CanBePlaced returns false, so a subclass
        // that does not override it always shows red.
        if (CanBePlaced())
            _outline.OutlineParameters.Color = Color.green;
        else
            _outline.OutlineParameters.Color = Color.red;

        // Zero design-mouse input skips movement, except when the last active Rewired controller
        // is a joystick; then the update goes on and positions from the mouse ray.
        if (_controller.DesignMouse.x == 0 && _controller.DesignMouse.y == 0 && ReInput.controllers.GetLastActiveController().type != ControllerType.Joystick) return;

        if (_isRotating)
        {
            // While rotating, horizontal input turns the element instead of moving it.
            RotateElement(_controller.DesignMouse.x);
        }
        else
        {
            Vector3? mousePos = MousePos();

            if (!mousePos.HasValue) return;

            // Keeps the element's own height and subtracts the grab offset so the grabbed point
            // stays under the cursor; a hit at (5,0,3) with offset (1,0,0) gives x 4, z 3.
            transform.position = new Vector3(mousePos.Value.x, transform.position.y, mousePos.Value.z) - _offset;
        }
    }

    /// <summary>
    /// StartUse leaves _inUse false and only arms selection and cloning; it needs _designController
    /// set by a subclass and a non-null _controller, which the subscription dereferences.
    /// </summary>
    public virtual void StartUse()
    {
        if (_designController == null) return;
        if (_inUse) return;
        if (_playerManager == null) return;
      
        _controller.DesignOnFirstInteractionPerformed += SelectThisElement;

        _controller.DesignClone += CloneElement;
        SetHighlight(true);
    }

    protected void PlaceElementAction()
    {
        TryPlaceElement();
    }

    /// <summary>
    /// When CanBePlaced is false nothing happens and the element stays in use and keeps following
    /// the cursor.
    /// </summary>
    private bool TryPlaceElement()
    {
        if (!CanBePlaced()) return false;
        PlaceElement();
        return true;
    }

    public virtual void PlaceElement()
    {
        StopUse();
        // StopUse has already hidden the outline; the color is reset so the next highlight starts
        // green.
        _outline.OutlineParameters.Color = Color.green;
    }

    /// <summary>
    /// Returns early without a player manager; otherwise it removes all handlers, hides the outline
    /// and clears _inUse.
    /// </summary>
    public virtual void StopUse()
    {
        if (_playerManager == null) return;
        Unsubscripted();
        SetHighlight(false);
        _inUse = false;
    }

    /// <summary>
    /// Empty hook; subclasses decide when a first interaction selects this element.
    /// </summary>
    public virtual void SelectThisElement()
    {

    }

    /// <summary>
    /// Selection from the UI passes false so the cursor jumps onto the element and no grab offset
    /// is kept.
    /// </summary>
    public virtual void SelectThisElementFromUI()
    {
        if (_inUse) return;
        if (_designController == null) return;

        StartUse();
        SelectElement(false);
    }

    protected virtual void SelectElement(bool setOffset = true)
    {
        if (_designController == null) return;
      

        // Offset is the hit point minus the position with y zeroed: element at (2,0.5,2) and hit
        // at (3,0,2) give (1,0,0). A missed ray keeps the previous x and z.
        if (setOffset)
        {
            Vector3? mousePos = MousePos();
            if (mousePos.HasValue)
            {
                _offset = mousePos.Value - transform.position;
            }

            _offset.y = 0;
        }
        else
        {
            // Warps the hardware cursor through the Input System onto the element's screen
            // position, so the offset can be zero.
            Mouse.current.WarpCursorPosition(Camera.main.WorldToScreenPoint(transform.position));
            _offset = Vector3.zero;
        }

        if (_controller != null)
        {
            // The first interaction now places instead of selects; press and release of the second
            // interaction both toggle, so rotation lasts while the button is held.
            _controller.DesignOnFirstInteractionPerformed -= SelectThisElement;
            _controller.DesignClone -= CloneElement;
            _controller.DesignOnFirstInteractionPerformed += PlaceElementAction;
            _controller.DesignOnSecondInteractionPerformed += ToggleRotate;
            _controller.DesignOnSecondInteractionCanceled += ToggleRotate;

            _controller.DesignSnap += SnapToGrid;
        }
    }

    /// <summary>
    /// Re-centers the cursor on the element and clears the offset; the ChocolateDesignShape
    /// override moves the element to the grid first.
    /// </summary>
    protected virtual void SnapToGrid()
    {
        if (_cantSnap) return;

        Mouse.current.WarpCursorPosition(Camera.main.WorldToScreenPoint(transform.position));
        _offset = Vector3.zero;
    }
    protected virtual void CloneElement()
    {
        // Drops the select and clone subscriptions so this element stops answering those inputs
        // after it has been cloned.
        SetHighlight(false);
        _controller.DesignOnFirstInteractionPerformed -= SelectThisElement;
        _controller.DesignClone -= CloneElement;
    }

    public void SetUIElement(BaseDesignElementUI designElementUI)
    {
        _designElementUI = designElementUI;
    }

    /// <summary>
    /// Deletion goes through the UI entry set by SetUIElement; without one this does nothing.
    /// </summary>
    public void DestroySelf()
    {
        if (_designElementUI == null) return;
        _designElementUI.OnDelete();
    }

    protected virtual void OnDestroy()
    {
        Unsubscripted();
    }

    /// <summary>
    /// Removes each handler that StartUse or SelectElement may have added; removing one that is not
    /// subscribed has no effect, so this can run in any state.
    /// </summary>
    public void Unsubscripted()
    {
        if (_controller != null)
        {
            _controller.DesignOnFirstInteractionPerformed -= PlaceElementAction;
            _controller.DesignOnFirstInteractionPerformed -= SelectThisElement;
            _controller.DesignClone -= CloneElement;
            _controller.DesignOnSecondInteractionPerformed -= ToggleRotate;
            _controller.DesignOnSecondInteractionCanceled -= ToggleRotate;
            _controller.DesignSnap -= SnapToGrid;
        }
    }

    public void SetHighlight(bool toggle)
    {
        
        // The outline only toggles once a design controller is assigned.
        if (_designController == null) return;
        
        _outline.enabled = toggle;
    }

    private void ToggleRotate()
    {
        // Reads the current yaw on each toggle so rotation continues from the element's current
        // rotation.
        _angle = transform.rotation.eulerAngles.y;
        _isRotating = !_isRotating;

        // Leaving rotation re-centers the cursor, clears the offset and restores the default
        // cursor; entering it shows the rotate cursor.
        if (!_isRotating)
        {
            Mouse.current.WarpCursorPosition(Camera.main.WorldToScreenPoint(transform.position));
            _offset = Vector3.zero;
            _cursorManager.ResetToDefault();
        }
        else
        {
            _cursorManager.ChangeToRotateState();
        }
    }

    protected virtual void RotateElement(float multiplier)
    {
        if (!_isRotating) return;

        // With _rotateAngle 45 and input 0.2 the target yaw drops by 9 degrees that frame;
        // positive input lowers the angle.
        _angle += -_rotateAngle * multiplier;
        // Kills the running tween so each frame's 0.1 s tween starts from the current rotation
        // instead of stacking.
        transform.DOKill();
        transform.DORotate(Vector3.up * _angle, 0.1f);
    }

    /// <summary>
    /// Subclasses override this; the base result blocks placement.
    /// </summary>
    public virtual bool CanBePlaced()
    {
        return false;
    }

    /// <summary>
    /// Intersects the camera ray through the mouse with a horizontal plane built from the
    /// controller's GroundLevel; returns null when the ray is parallel to the plane or points away
    /// from it.
    /// </summary>
    protected Vector3? MousePos()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        Plane groundPlane = new Plane(Vector3.up, _designController.GroundLevel);

        if (!groundPlane.Raycast(ray, out float distance))
        {
            return null;
        }

        return ray.GetPoint(distance);
    }

}
