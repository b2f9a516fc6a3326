using UnityEngine;

/// <summary>
/// Moves the player's CharacterController: the walking motion asked for this frame plus the
/// fall under gravity, which stops on the ground.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class GravityCharacterController : MonoBehaviour, IServiceLocatorComponent, IUpdateable
{
    [SerializeField] private float _gravity = -9.81f;

    private CharacterController _characterController;
    private Vector3 _velocity;
    private float _verticalVelocity;
    private bool _isGravityBlocked;

    public ServiceLocator MyServiceLocator { get; set; }
    public bool Enabled => enabled;

    /// <summary>
    /// Sets the current falling speed, e.g. 0 to stop a fall.
    /// </summary>
    public void SetGravity(float verticalVelocity)
    {
        _verticalVelocity = verticalVelocity;
    }

    /// <summary>
    /// While blocked, the player keeps its falling speed but does not gain any.
    /// </summary>
    public void SetBlockGravity(bool block)
    {
        _isGravityBlocked = block;
    }

    /// <summary>
    /// The horizontal velocity to walk at this frame.
    /// </summary>
    public void Move(Vector3 velocity)
    {
        _velocity = velocity;
    }

    /// <summary>
    /// A disabled CharacterController (e.g. while the player is put back on the spawn point) is
    /// not moved.
    /// </summary>
    public void CustomUpdate()
    {
        if (_characterController == null)
            _characterController = GetComponent<CharacterController>();
        Vector3 velocity = _velocity;
        _velocity = Vector3.zero;
        if (_characterController == null || !_characterController.enabled)
            return;

        if (!_isGravityBlocked)
            _verticalVelocity += _gravity * Time.deltaTime;

        CollisionFlags flags = _characterController.Move((velocity + Vector3.up * _verticalVelocity) * Time.deltaTime);
        if ((flags & CollisionFlags.Below) != 0 && _verticalVelocity < 0f)
            _verticalVelocity = 0f;
    }
}
