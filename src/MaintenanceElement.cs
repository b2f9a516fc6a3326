using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using EPOOutline;
using UnityEngine;

/// <summary>
/// A wobbling, tightenable part. Value is its wear from 0 (tight) to 1 (loose), and Progress
/// mirrors it as tightness.
/// </summary>
public class MaintenanceElement : MachinePart, IControllableManually, IInteractable, IHasInfo
{
	[Header("Controller Value")]
	public ClampedValue Value = new ClampedValue(0,1,1);
	[SerializeField] private Transform _pivot;
	[SerializeField] private BoxCollider _boxCollider;
	[SerializeField,Range(0.01f,45f)] private float _maxXMovement = 20f;
	[SerializeField,Range(0.01f,45f)] private float _maxZMovement = 20f;
	
	[Tooltip("The lower the value, the less the damage will be visualized - more subtle movement and rotation")]
	[SerializeField,Range(0.01f,1f)] private float _visualizationModifier = 0.5f;
	
	[SerializeField] private float _rotationSpeedForTighteningByAI = 10f;
	
	[SerializeField] private Outlinable _outline;

	[SerializeField] public bool _debug;
	[SerializeField] private float _damageOnStart;
	[SerializeField] private bool _debugDamage;

	[SerializeField]
	private AnimationCurve _animationModifier = new(new Keyframe(0, 1, 0, 0), new Keyframe(1, 0, 0, 0));

	private MaintenanceController _maintenanceController;
	private ShowAdditionalInfo _additionalInfo;
	private Vector3 _initialPosition;

	private Vector3 _initialRotation;
	private Coroutine _changeValueOverTimeCoroutine;
	private Coroutine _visualizeRotationCoroutine;
	private Coroutine _visualizePositionCoroutine;
	private bool _isVisualizingRotation;
	private bool _isVisualizingPosition;
	
	private bool _isValueChangingOverTime;
	
	[field: ServiceLocatorComponent] public ObbeRelLogger.Logger Logger { get; set; }

	#region IControllableManually
	public ClampedValue Progress { get; set; }
	public ManualController ManualController { get; set; }
	#endregion
	
	/// <summary>
	/// Fully worn or locked parts are skipped when the controller picks a part to wear.
	/// </summary>
	public bool CanBeDamaged => Value.Value < Value.MaxValue && IsUnlocked;
	public bool IsDamaged => Value.Value > Value.MinValue;
	
	#region Optimization: ControlObjectOverTime

	public Transform AnimationTarget { get; set; }
	public Transform ObjectToFollow { get; set; }
	public float ObjectToFollowAngle { get; set; }
	public float ObjectToFollowRadius { get; set; }
	public Coroutine ControlObjectCoroutine { get; set; }
	public Collider ManualControllerBounds { get; set; }
	public Rigidbody Rigidbody { get; set; }
	[field: SerializeField] public AnimationsContainer AnimationsContainer { get; set; }
	public Vector2 RotationRange { get; set; }
	
	// If `controllableWithManually` is kinematic on start, after exiting from it, we have to set it back to kinematic
	public bool ControllableManuallyIsKinematicOnStart { get; set; }
	#endregion

	#region UnityFunctions
	
	private void OnEnable()
	{
		// Deferred to the end of the frame so the pivot pose and injected services are set before
		// they are read.
		StartCoroutine(Initialize());
	}
	
	private void OnDisable()
	{
		if (_visualizeRotationCoroutine != null)
		{
			StopCoroutine(_visualizeRotationCoroutine);
		}
		
		if (_visualizePositionCoroutine != null)
		{
			StopCoroutine(_visualizePositionCoroutine);
		}
		
		_visualizeRotationCoroutine = null;
		_visualizePositionCoroutine = null;
		_isVisualizingRotation = false;
		_isVisualizingPosition = false;
		
		if (_isValueChangingOverTime)
		{
			_isValueChangingOverTime = false;
			IsInUse = false;
		}
	}

	#endregion
	
	public void RegisterMaintenanceController(MaintenanceController maintenanceController)
	{
		if(maintenanceController == null)
		{
			return;
		}
		
		_maintenanceController = maintenanceController;
	}

	private IEnumerator Initialize()
	{
		yield return new WaitForEndOfFrame();
		
		// Set initial rotation to the machine part
		if (_pivot != null)
		{
			_initialRotation = _pivot.localEulerAngles;
		}

		if (_debug && _damageOnStart > 0f)
		{
			Value.Value = _damageOnStart;
		}
		
		_initialPosition = Vector3.zero;
		
		// Progress is created only once, here or in InitializeSave, whichever runs first.
		// Tightness is the inverse of wear, so wear 0.3 gives progress 0.7.
		Progress ??= new(Value.MinValue, Value.MaxValue, (Value.MaxValue - Value.Value));
		
		if (Value.Value > Value.MinValue && gameObject.activeSelf)
		{
			_visualizeRotationCoroutine = StartCoroutine(VisualizeRotation());
			_visualizePositionCoroutine = StartCoroutine(VisualizePosition());
			if (!_isVisualizingPosition)
			{
				_visualizePositionCoroutine = null;
			}
		}

		MyServiceLocator.TryGetServiceLocatorComponent(out _additionalInfo);
		
		UpdateOutline();
	}

	#region UpdateMethodsForManualController
	
	public void UpdateProgress(ManualController manualController)
	{
		if(ManualController == null && manualController != null)
		{
			ManualController = manualController;
		}
		((IControllableManually) this).Update();
	}
	
	public override void Use(float valueToPass)
	{
		ChangeValue(valueToPass, true);
	}

	public void ChangeValue(float value, bool changeOverTime = false)
	{
		if (changeOverTime)
		{
			// Only one timed tighten runs at a time; extra Use calls made meanwhile are dropped.
			if(_isValueChangingOverTime)
			{
				return;
			}
			
			if (gameObject.activeSelf)
			{
				// If the object is inactive nothing runs and the flag stays clear.
				_isValueChangingOverTime = true;
				StartCoroutine(ChangeValueOverTimeCoroutine(value));
			}
		}
		else
		{
			Value.Value = value;
		}
	}

	private IEnumerator ChangeValueOverTimeCoroutine(float value)
	{
		IsInUse = true;
		
		// Moves wear at one unit per second, so going from 0.6 to 0 takes about 0.6 seconds of
		// frames.
		while (!Mathf.Approximately(Value.Value, value))
		{
			float newValue = Mathf.MoveTowards(Value.Value, value, Time.deltaTime);
			DecreaseDamage((Value.Value - newValue), true);
			
			yield return null;
		}
		
		_isValueChangingOverTime = false;
		IsInUse = false;
	}
	#endregion
	
	#region Visualisation

	//Visualizes rotation
	private IEnumerator VisualizeRotation(bool isTightening = false)
	{
		if (_isVisualizingRotation)
		{
			yield break;
		}
		
		// If `_pivot` is null, return
		if (_pivot == null)
		{
			yield break;
		}
		
		// If the value is less than the minimum value, return
		if (Value.Value <= Value.MinValue)
		{
			yield break;
		}
			
		if(_maintenanceController == null)
		{
			yield break;
		}
		
		if (_maintenanceController.Machine == null)
		{
			yield break;
		}
		
		if(_maintenanceController.Machine.IsWorking is { Value: false })
		{
			yield break;
		}
		
		_isVisualizingRotation = true;

		while (Value.Value > Value.MinValue)
		{
			// Calculate the sums of the rotations of the X and Z axes
			float xRotation = Random.Range(-_maxXMovement, _maxXMovement) * Value.Value * _visualizationModifier * _animationModifier.Evaluate(Value.Value);
			
			float zRotation = Random.Range(-_maxZMovement, _maxZMovement) * Value.Value * _visualizationModifier * _animationModifier.Evaluate(Value.Value);
			
			// Create a new rotation, applying the sums of the rotations of the X and Z axes to the current rotation
			Quaternion randomRotation = Quaternion.Euler(_initialRotation.x + xRotation, _initialRotation.y, _initialRotation.z + zRotation);
			
			Quaternion targetRotation = new();
			
			// Set up the initial rotation from the current rotation to the random rotation
			while (Quaternion.Angle(_pivot.localRotation, targetRotation) > 0.1f)
			{
				if (!isTightening)
				{
					// While loose, the part keeps spinning about Y, faster at higher wear.
					float yRotation = Value.Value * _visualizationModifier;
					_pivot.Rotate(0, -yRotation, 0, Space.Self);
				}

				targetRotation = Quaternion.Euler(
					isTightening ? _initialRotation.x : randomRotation.eulerAngles.x,
					_pivot.localRotation.eulerAngles.y,
					isTightening ? _initialRotation.z : randomRotation.eulerAngles.z);

				// Update the rotation
				_pivot.localRotation = Quaternion.Lerp(_pivot.localRotation, targetRotation, Value.Value * _visualizationModifier);

				// Wait for the next frame
				yield return null;
			}

			// Wait for the next frame
			yield return null;
		}
		
		_isVisualizingRotation = false;
		_visualizeRotationCoroutine = null;
	}
	
	private IEnumerator ResetRotationVisualization()
	{
		if (_pivot == null)
		{
			yield break;
		}
		
		// Stop visualization coroutine if it's running
        if (_isVisualizingRotation || _visualizeRotationCoroutine != null)
        {
			StopVisualizingRotation();
		}

		Quaternion targetRotation = Quaternion.Euler(_initialRotation);
		
		// Snaps to the rest pose each frame until it is within 0.1 degrees, to cover other code
		// rotating the pivot in between.
		while (Quaternion.Angle(_pivot.localRotation, targetRotation) > 0.1f)
		{
			// Update the rotation
			_pivot.localRotation = targetRotation;

			// Wait for the next frame
			yield return null;
		}

		_pivot.localRotation = targetRotation;
	}
	
	public void StartVisualizing()
	{
		// If the value is less than or equal to the minimum value, return
		if(Value.Value <= Value.MinValue || _isVisualizingRotation)
		{
			return;
		}
		
		if (!gameObject.activeSelf)
		{
			return;
		}
		
		_visualizeRotationCoroutine = StartCoroutine(VisualizeRotation());
	}

	public void StopVisualizingRotation()
	{
		if (_visualizeRotationCoroutine != null)
		{
			StopCoroutine(_visualizeRotationCoroutine);
			_visualizeRotationCoroutine = null;
		}
		
		_isVisualizingRotation = false;
	}
	#endregion

	#region Damage

	public void IncreaseDamage(float value)
	{
		Value.Value += value;
		// Progress must be updated after Value, which may have clamped the increase.
		Progress.Value = Value.MaxValue - Value.Value;
		UpdateOutline();
		StartVisualizing();
		if(Value.Value > Value.MinValue && gameObject.activeSelf)
		{
			StartCoroutine(VisualizePosition());
		}
		
		if (_additionalInfo != null)
		{
			_additionalInfo.UpdateText();
		}
		
		if(!_debugDamage)
			return;
		
		Debug.Log($"Damage increased by: {value}. Current damage: {Value.Value}" + $" ({Utilities.GetPercentageOf(Value.Value, Value.MaxValue)}%)");
		
	}
	
	private void SetDamage(float value)
	{
		// Saved values are clamped into range before use, so out-of-range save data cannot exceed
		// the limits.
		Value.Value = Mathf.Clamp(value, Value.MinValue, Value.MaxValue);
		Progress.Value = Value.MaxValue - Value.Value;
		
		if (_additionalInfo != null)
		{
			_additionalInfo.UpdateText();
		}
		if(!_debugDamage)
			return;
		
		Debug.Log($"Damage set to: {value}. Current damage: {Value.Value}" + $" ({Utilities.GetPercentageOf(Value.Value, Value.MaxValue)}%)");
	}

	private void DecreaseDamage(float value, bool rotate = false)
	{
		// If decreasing by twice the value would go below the minimum value, set the minimum value
		if (Value.Value - (value * 2) < Value.MinValue)
		{
			Value.Value = Value.MinValue;
		}
		else
		{
			// Decrease the damage
			Value.Value -= value;
		}
		
		// Make sure the value doesn't go below the minimum value
		if (Value.Value < Value.MinValue)
		{
			Value.Value = Value.MinValue;
		}
		
		UpdateOutline();
		
		// If the value is equal to or less than the minimum value, stop visualizing rotation
		if(Value.Value <= Value.MinValue && _isVisualizingRotation)
		{
			StopVisualizingRotation();
		}
		
		// Visualize position
		if (Value.Value > Value.MinValue && gameObject.activeSelf)
		{
			StartCoroutine(VisualizePosition(rotate));
		}
		
		if (_additionalInfo != null)
		{
			_additionalInfo.UpdateText();
		}

		// The tool's own turning is added to the pivot, so the part visibly unscrews or tightens
		// with the tool.
		if (ManualController != null)
		{
			if (ManualController is MaintenanceToolController maintenanceToolController)
			{
				Quaternion localRotation = _pivot.localRotation;

				localRotation = Quaternion.Euler(
					localRotation.eulerAngles.x,
					localRotation.eulerAngles.y - maintenanceToolController.RotationChange,
					localRotation.eulerAngles.z);

				_pivot.localRotation = localRotation;
			}
		}
		
		if(!_debugDamage)
			return;
		
		Debug.Log($"Damage decreased by: {value}. Current damage: {Value.Value}" + $" ({Utilities.GetPercentageOf(Value.Value, Value.MaxValue)}%)");
	}

	#endregion

	private IEnumerator VisualizePosition(bool rotate = false)
	{
		if (_boxCollider == null)
		{
			yield break;
		}
		
		// If the value is less than or equal to the minimum value, return
        if (Value.Value <= Value.MinValue)
		{
			yield break;
		}
		
		// Calculate the target position based on the initial position and the current damage
		float yPosition = _initialPosition.y + (_boxCollider.size.y * Value.Value * _visualizationModifier);
		Vector3 targetPosition = new(
			_boxCollider.transform.localPosition.x,
			yPosition,
			_boxCollider.transform.localPosition.z);

		// If the element is already visualizing, return
		if(_isVisualizingPosition)
		{
			yield break;
		}
		
		// If there is already an active visualization coroutine, return
		if(_visualizePositionCoroutine != null)
		{
			yield break;
		}

		// Set the flag to indicate that the element is visualizing
		_isVisualizingPosition = true;
		
		// Move the collider towards the target position
		while (Vector3.Distance(_boxCollider.transform.localPosition, targetPosition) > 0.0001f)
		{
			// Eases by a fixed fraction each frame, so the move slows as it closes and ends at the
			// 0.0001 threshold.
			_boxCollider.transform.localPosition = Vector3.Lerp(_boxCollider.transform.localPosition, targetPosition, _visualizationModifier);

			// Rotate the pivot a little bit if value is decreasing over time
			if (rotate)
			{
				Quaternion localRotation = _pivot.localRotation;

				localRotation = Quaternion.Euler(
					localRotation.eulerAngles.x, 
					localRotation.eulerAngles.y - _rotationSpeedForTighteningByAI, 
					localRotation.eulerAngles.z);
				
				_pivot.localRotation = localRotation;
			}
			
			yield return null;
		}
		
		_isVisualizingPosition = false;
		_visualizePositionCoroutine = null;
	}

	public void AdditionalOperationsDuringUpdate()
	{
		// Here, we decrease the damage,
		// to visualize the damage over time
		DecreaseDamage(ManualController.ProgressValue);
	}

	public void AdditionalOperationsOnStartUsing()
	{
		if (!gameObject.activeSelf)
		{
			return;
		}
		
		// Stop visualization coroutine if it's running
		if (_visualizeRotationCoroutine != null)
		{
			StopVisualizingRotation();
		}
		
		// Resets the pose, then runs a tightening pass that only levels X and Z without spinning.
		StartCoroutine(ResetRotationVisualization());
		
		// Visualize tightening only, the position of the `_boxCollider`
		// is updated using `AdditionalOperationsDuringUpdate` method
		_visualizeRotationCoroutine = StartCoroutine(VisualizeRotation(true));
	}

	public void AdditionalOperationsOnStopUsing()
	{
		// Wobble resumes after the tool is released only when _debug is on.
		if (!_debug)
		{
			return;
		}

		if (Value.Value <= Value.MinValue)
		{
			return;
		}
		
		if (!gameObject.activeSelf)
		{
			return;
		}
		
		// Stop visualization coroutine if it's running
		if (_visualizeRotationCoroutine != null)
		{
			StopVisualizingRotation();
		}
		
		_visualizeRotationCoroutine = StartCoroutine(VisualizeRotation());
	}

	#region AdditionalInfo
	public List<AdditionalInfoFieldContent> GetInfo()
	{
		List<AdditionalInfoFieldContent> infoFieldsContent = new();
		
		AdditionalInfoFieldContent damageContent = new AdditionalInfoFieldContent(
			TranslationKeys.TightnessLevel, 
			string.Format("{0:P0}", Value.MaxValue - Value.Value));
		infoFieldsContent.Add(damageContent);
		
		AdditionalInfoFieldContent damagedContent = 
			new AdditionalInfoFieldContent(
				Value.Value > Value.MinValue ? 
						TranslationKeys.NeedsTightening : 
						TranslationKeys.Tightened,
				string.Empty);
		
		infoFieldsContent.Add(damagedContent);
		
		return infoFieldsContent;
	}
	#endregion
	
	//This function is responsible to show the outline of the element in mirror detector,
	//when the element is damaged or not
	private void UpdateOutline()
	{
		if (_outline == null)
		{
			return;
		}
		
		if (_maintenanceController == null)
		{
			return;
		}
		
		// Uses the controller's machine-level thresholds on this single part's wear, so one part
		// at 0.9 or more is outlined in red.
		if(_maintenanceController.TechnicalThresholds.GetKeyByRange(Value.Value) is TechnicalStatus.Broken)
		{
			_outline.gameObject.SetActive(true);
			_outline.OutlineParameters.Color = Color.red;
			return;
		}
		_outline.gameObject.SetActive(false);
	}

	#region IServiceLocatorComponent
	public override bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null, ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
	{
		base.CanBeInteractedWith(out failureReasons, caller, itemInHand, itemInInteraction);

		if (_maintenanceController != null)
			if (_maintenanceController.Machine != null)
				if(_maintenanceController.Machine.IsWorking.Value)
					failureReasons.Add(FailureReason.IsWorking);

		return failureReasons.Count == 0;
	}
	#endregion

	#region ISaveable

	/// <summary>
	/// Only the wear value is saved; Progress and the visuals are rebuilt from it on load.
	/// </summary>
	public MaintenanceElementSaveData CollectData(MaintenanceElementSaveData data)
	{
		data.Value = Value.Value;
		return data;
	}

	public void InitializeSave(MaintenanceElementSaveData save)
	{
		Progress ??= new(Value.MinValue, Value.MaxValue, (Value.MaxValue - Value.Value));

		if (save == null)
		{
			return;
		}
		SetDamage(save.Value);
	}
	#endregion

	private IEnumerator DelayIncreaseDamage(float value)
	{
		yield return new WaitForEndOfFrame();
	}
}
