/*
 * Opens and closes every door leaf listed in a DoorInfo by rotating each leaf's root with DOTween.
 * Perform toggles each leaf by its own Opened state, while the public Open and Close act on all
 * leaves using the DoorInfo position. One _inUse flag blocks new requests from the start of a move
 * until _onOpened or _onClosed fires. CustomAwake wires those events to ResetUsing, the layer
 * change, the close animation and the nav graph, so it must run before the door is used.
 */
using DG.Tweening;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.Events;

public class OpenCloseDoorAction : BaseAction, IAwake
{
    [ServiceLocatorComponent(true)] private PlayerManager _playerManager;
    [ServiceLocatorComponent(true)] private StatsManager _statsManager;
    
	[SerializeField] private UnityEvent _onOpened = new UnityEvent();
	[SerializeField] private UnityEvent _onClosed = new UnityEvent();

	[SerializeField] private ActionTooltip _openTooltip;
	[SerializeField] private ActionTooltip _closeTooltip;

	[SerializeField] private TweenAnimationsContainer _additiveOpenAnimation;
	[SerializeField] private TweenAnimationsContainer _additiveCloseAnimation;

	[SerializeField] private DoorInfo _doorInfo;
	/// <summary>
	/// Disabled while opening and enabled again when closing.
	/// </summary>
	[SerializeField] private Collider[] _colliders; 
	[SerializeField] private bool _navMeshCutting;
	private DoorAstarController _doorGraphController;
	
	[SerializeField] private AudioPlayer _audioPlayer;
	[SerializeField] private AudioStorage _audioStorageOpen;
	[SerializeField] private AudioSource _audioSourceOpen;
	[SerializeField] private AudioStorage _audioStorageClose;
	[SerializeField] private AudioSource _audioSourceClose;
	/// <summary>
	/// When true, the close sound plays as the closing rotation ends instead of when it starts.
	/// </summary>
	[SerializeField] private bool _playCloseOnEndAniamtion;

	[Space(10)] public UnityEvent<ReferenceValue<bool>> AvailableAction;
	
	/// <summary>
	/// Set when any leaf starts moving and cleared by ResetUsing on the first open or close
	/// completion.
	/// </summary>
	private bool _inUse;
	/// <summary>
	/// Holds only the most recently started tween; with several leaves the earlier ones are not
	/// kept here.
	/// </summary>
	private Tween _currTween;

	/// <summary>
	/// Ignores its arguments; availability depends only on AvailableAction listeners, which can set
	/// the shared value to false.
	/// </summary>
	public override bool Available(ServiceLocator characterServiceLocator, ServiceLocator itemInHand, ServiceLocator detectedItem)
	{
		ReferenceValue<bool> additionalCheck = new ReferenceValue<bool>(true);
		AvailableAction.Invoke(additionalCheck);

		return additionalCheck.Value;
	}

	/// <summary>
	/// Takes the DoorInfo from this object's locator when none is assigned in the inspector.
	/// </summary>
	public void CustomAwake()
	{
		if (_doorInfo == null)
		{
			MyServiceLocator.TryGetServiceLocatorComponent(out _doorInfo, false, true);
		}

		_onOpened.AddListener(ResetUsing);
		_onClosed.AddListener(ResetUsing);
		
		// change layer to raycast on open
		_onOpened.AddListener(_doorInfo.ChangeToDefaultLayer);

		void OnClose()
		{
		}
		
		// on close animation
		if (_additiveCloseAnimation != null)
		{
			UnityEvent onEndAnimation = new UnityEvent();
			onEndAnimation.AddListener(OnClose);
			
			// Hooked on _onClosed, so the additive close animation plays after the closing
			// rotation has finished.
			_onClosed.AddListener(() => PlayAdditiveAnimation(_additiveCloseAnimation, onEndAnimation));
		}
		else
		{
			OnClose();
		}

		// nav mesh cutting
		if (_navMeshCutting)
		{
			// Without a DoorAstarController it logs and returns; the listeners added above stay in
			// place, but no nav graph updates are wired.
			if (!MyServiceLocator.TryGetServiceLocatorComponent(out _doorGraphController, true, true))
			{
				Debug.LogWarning("missing DoorAStarController, pathfinding won't work correctly", gameObject);
				return;
			}
			
			_onOpened.AddListener(_doorGraphController.OnOpened);
			_onClosed.AddListener(_doorGraphController.OnClosed);
		}
	}

	/// <summary>
	/// Stops any running tween on each leaf and flips it. With mixed states, open leaves close
	/// while closed ones open, using the caller's position to pick the swing direction.
	/// </summary>
	public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
	{
		if (_inUse)
			return;
		
		// _inUse is only checked before the loop, so the leaves after the first still toggle in
		// the same call.
		foreach (DoorSettings doorSettings in _doorInfo.DoorsSettings)
		{
			doorSettings.Root.DOKill();
            
			if (doorSettings.Opened)
			{
				Close(doorSettings);
			}
			else
			{
				Open(caller.transform.position, doorSettings);
			}
		}
	}

	/// <summary>
	/// Does nothing if every leaf is already open; otherwise opens only the closed leaves,
	/// measuring direction from the DoorInfo position.
	/// </summary>
	public void Open()
	{
		if (_inUse)
			return;
		
		if (_doorInfo == null)
			return;

		if (_doorInfo.DoorsSettings == null || _doorInfo.DoorsSettings.Count <= 0)
			return;
		
		if (_doorInfo.DoorsSettings.All(door => door.Opened))
			return;
		
		foreach (DoorSettings doorSettings in _doorInfo.DoorsSettings)
		{
			if (!doorSettings.Opened)
				Open(_doorInfo.transform.position, doorSettings);
		}
	}

	public void Close()
	{
		if (_inUse)
			return;
		
		if (_doorInfo == null)
			return;

		if (_doorInfo.DoorsSettings == null || _doorInfo.DoorsSettings.Count <= 0)
			return;
		
		if (_doorInfo.DoorsSettings.All(door => !door.Opened))
			return;
		
		foreach (DoorSettings doorSettings in _doorInfo.DoorsSettings)
		{
			if (doorSettings.Opened)
				Close(doorSettings);
		}
	}

	/// <summary>
	/// Marks the door busy and disables its colliders. With an additive open animation, the sound,
	/// the state change and the rotation wait until that sequence ends; without one they happen at
	/// once.
	/// </summary>
	private void Open(Vector3 playerPos, DoorSettings door)
	{
		_inUse = true;

		TriggerColliders(false);

		// on open animation
		if (_additiveOpenAnimation != null)
		{
			UnityEvent onEndAnimation = new UnityEvent();
			onEndAnimation.AddListener(() =>
			{
				PlayAudioOpenDoor();
				
				// position of door minus position of player
				Vector3 relativePos = door.Root.position - playerPos;
				relativePos = relativePos.normalized;
			
				door.Opened.Value = true;
				_doorInfo.ClientHandleDoorOpen(door.Opened);

				// One-sided doors ignore where the player stands; DoorSite alone picks the swing,
				// and the return skips the two-sided logic.
				if (door.OneSidedDoor)
                {
                    switch (door.DoorSite)
                    {
                        case DoorSite.Inside: _currTween = OpenInside(door); break;
                        case DoorSite.OutSide: _currTween = OpenOutside(door); break;
                    }
                    return;
                }

                // if player is facing forward
                if (Vector3.Dot(MyServiceLocator.transform.right, relativePos) > 0f)
				{
					// check if to dobule swing doors should open in other direction than default
					if (door.Reversed) _currTween = OpenOutside(door);
					else _currTween = OpenInside(door);
				}
				// player is facing backwards
				else
				{
					// check if to dobule swing doors should open in other direction than default
					if (door.Reversed) _currTween = OpenInside(door);
					else _currTween = OpenOutside(door);
				}
			});
			
			PlayAdditiveAnimation(_additiveOpenAnimation, onEndAnimation);
		}
		else
		{
			PlayAudioOpenDoor();
			
			// position of door minus position of player
			Vector3 relativePos = door.Root.position - playerPos;
			relativePos = relativePos.normalized;
			
			door.Opened.Value = true;
			_doorInfo.ClientHandleDoorOpen(door.Opened);

			if (door.OneSidedDoor)
            {
                switch (door.DoorSite)
                {
                    case DoorSite.Inside: _currTween = OpenInside(door); break;
                    case DoorSite.OutSide: _currTween = OpenOutside(door); break;
                }
                return;
            }
            // if player is facing forward
            if (Vector3.Dot(MyServiceLocator.transform.right, relativePos) > 0f)
            {
                // check if to dobule swing doors should open in other direction than default
                if (door.Reversed) _currTween = OpenOutside(door);
                else _currTween = OpenInside(door);
            }
            // player is facing backwards
            else
            {
                // check if to dobule swing doors should open in other direction than default
                if (door.Reversed) _currTween = OpenInside(door);
                else _currTween = OpenOutside(door);
            }
		}
	}

	/// <summary>
	/// The door counts as closed and collides again as soon as closing starts, and the navmesh cut
	/// is switched off directly. _onClosed runs only when the rotation ends.
	/// </summary>
	private void Close(DoorSettings door)
	{
		_inUse = true;
		
		TriggerColliders(true);
		
		door.Opened.Value = false;
		_doorInfo.ClientHandleDoorOpen(door.Opened);

		// The no-collision layer is set here at the start of closing; the default layer comes back
		// only through _onOpened once an opening rotation finishes.
		_doorInfo.ChangeToNoCollisionLayer();
		if (_doorGraphController != null && _navMeshCutting)
			_doorGraphController._navmeshCut.enabled = false;
		if(!_playCloseOnEndAniamtion)
			PlayAudioCloseDoor();
		_currTween = CloseTween(door);
	}

	/// <summary>
	/// Updates the tooltip before clearing the busy flag.
	/// </summary>
	private void ResetUsing()
	{
		ChangeTooltip();
		_inUse = false;
	}

	/// <summary>
	/// Shows the close tooltip only when every leaf is open; for two leaves with one open and one
	/// closed, the open tooltip is shown.
	/// </summary>
	private void ChangeTooltip()
	{
		bool allOpened = true;
		foreach (DoorSettings doorSetting in _doorInfo.DoorsSettings)
		{
			if (!doorSetting.Opened)
			{
				allOpened = false;
				break;
			}
		}
		Tooltip = allOpened ? _closeTooltip : _openTooltip;
	}
	
	/// <summary>
	/// Builds a new sequence player for each call.
	/// </summary>
	private void PlayAdditiveAnimation(TweenAnimationsContainer additiveAnimation, UnityEvent onEndAnimation = null)
	{
		if (additiveAnimation == null)
			return;
		
		TweenAnimationSequencePlayer animationPlayer = new TweenAnimationSequencePlayer();
		animationPlayer.PlaySequence(additiveAnimation.TweenAnimations, onEndAnimation);
	}
	
	private void PlayAudioOpenDoor()
	{
		if (_audioPlayer == null || _audioSourceOpen == null || _audioStorageOpen == null) return;
		_audioPlayer.PlayEvent(_audioStorageOpen.GetRandomAudioEventVariant(), _audioSourceOpen);
	}

	private void PlayAudioCloseDoor()
	{
		if (_audioPlayer == null || _audioSourceClose == null || _audioStorageClose == null) return;
		_audioPlayer.PlayEvent(_audioStorageClose.GetRandomAudioEventVariant(), _audioSourceClose);
	}

    /// <summary>
    /// Rotates to an absolute local yaw of -DoorAngle, not relative to the current angle; with
    /// DoorAngle 90 the leaf ends at -90. Each leaf's completion raises _onOpened, so with two
    /// leaves it fires twice.
    /// </summary>
    private Tween OpenOutside(DoorSettings door)
	{
		return door.Root.DOLocalRotateQuaternion(Quaternion.AngleAxis(-door.DoorAngle, Vector3.up), door.AnimationDuration).OnComplete(() =>
		{
			_onOpened?.Invoke();
		});
	}

    /// <summary>
    /// The mirror of OpenOutside: it rotates to +DoorAngle, for example 90 degrees.
    /// </summary>
    private Tween OpenInside(DoorSettings door)
	{
		return door.Root.DOLocalRotateQuaternion(Quaternion.AngleAxis(door.DoorAngle, Vector3.up), door.AnimationDuration).OnComplete(() =>
		{
			_onOpened?.Invoke();
		});
	}

    /// <summary>
    /// Returns the leaf to identity local rotation, which is the closed pose both swing directions
    /// start from.
    /// </summary>
    private Tween CloseTween(DoorSettings door)
	{
		return door.Root.DOLocalRotateQuaternion(Quaternion.identity, door.AnimationDuration).OnComplete(() =>
		{
			_onClosed.Invoke();
			if(_playCloseOnEndAniamtion)
				PlayAudioCloseDoor();
		});
	}

	/// <summary>
	/// The argument is the enabled state: true when closing, false when opening.
	/// </summary>
	private void TriggerColliders(bool trigger)
	{
		foreach (Collider doorCollider in _colliders)
			doorCollider.enabled = trigger;
	}
}
