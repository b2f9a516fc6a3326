using System.Collections.Generic;
using System.Linq;
using BELMETO.VirtualControllers;
using UnityEngine;

/// <summary>
/// Holds the player's input while anything is queued in it. A hold with a state puts the
/// player in that state; when the last hold with a state is released the player walks again.
/// The player's cancel input releases the newest hold that has a cancel action.
/// </summary>
public class PlayerInputBlocker : MonoBehaviour, IServiceLocatorComponent, IBlocker, IAwake
{
    [ServiceLocatorComponent(isLocal: true)] private PlayerStateMachine _stateMachine;
    [ServiceLocatorComponent(isLocal: true)] private IVirtualController _controller;

    private readonly List<InputBlockerSettings> _blockersQueue = new();

    public ServiceLocator MyServiceLocator { get; set; }

    /// <summary>
    /// The holds in the order they were placed.
    /// </summary>
    public IReadOnlyList<InputBlockerSettings> BlockersQueue => _blockersQueue;

    /// <summary>
    /// The state machine the input states are built for.
    /// </summary>
    public PlayerStateMachine InputManager => _stateMachine;

    bool IBlocker.IsBlocked => _blockersQueue.Count > 0;

    public void CustomAwake()
    {
        if (_controller != null)
            _controller.OnCancelPerformed += CancelNewestBlocker;
    }

    private void OnDestroy()
    {
        if (_controller != null)
            _controller.OnCancelPerformed -= CancelNewestBlocker;
    }

    /// <summary>
    /// Holds without a cancel action, such as an animation's, cannot be cancelled.
    /// </summary>
    private void CancelNewestBlocker()
    {
        InputBlockerSettings newest = _blockersQueue.LastOrDefault(item => item.OnCancelAction != null);
        if (newest != null)
            TryUnblock(newest.Owner);
    }

    public void Block(InputBlockerSettings settings)
    {
        if (settings == null)
            return;

        _blockersQueue.Add(settings);
        if (settings.State != null && _stateMachine != null)
            _stateMachine.SwitchState(settings.State);
    }

    /// <summary>
    /// Releases the owner's latest hold and runs its cancel action. If the player was in that
    /// hold's state, it goes to the state of the newest remaining hold, or back to walking.
    /// Returns false when the owner holds nothing.
    /// </summary>
    public bool TryUnblock(object owner)
    {
        InputBlockerSettings settings = _blockersQueue.LastOrDefault(item => item.Owner == owner);
        if (settings == null)
            return false;

        _blockersQueue.Remove(settings);

        if (settings.State != null && _stateMachine != null && _stateMachine.CurrentState == settings.State)
        {
            InputBlockerSettings previous = _blockersQueue.LastOrDefault(item => item.State != null);
            _stateMachine.SwitchState(previous != null ? previous.State : new PlayerMoveState(_stateMachine));
        }

        settings.OnCancelAction?.Invoke();
        return true;
    }
}
