/*
 * Tracks a machine's overall wear as the average damage of its maintenance elements, and adds
 * damage over time while the machine runs. Awake gathers the elements and subscribes to their
 * value changes. Start ties a repair stat to each element reaching its minimum. RegisterMachine
 * subscribes to the machine's power status and working flag. While the machine works,
 * IncreaseDamage repeats, damaging one random eligible element scaled by power level, and
 * UpdateDamageLevel then recomputes the average and refreshes the machine's info.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MaintenanceController : MonoBehaviour, IServiceLocatorComponent
{
	#region Variables

	[ServiceLocatorComponent] private StatsManager _statsManager;
	[ServiceLocatorComponent] private NotificationsSystem _notificationsSystem;
	
	[SerializeField] private GameObject _maintenanceElementsParent;
	[SerializeField] private List<MaintenanceElement> _maintenanceElements = new();

	/// <summary>
	/// Status is looked up by damage range: an average of 0.6 sits in the 0.5 to 0.7 entry, so
	/// TechnicalStatus reads Damaged.
	/// </summary>
	[SerializeField]
	private EnumValueList<TechnicalStatus, float> _technicalThresholds = new(0f)
	{
		{ TechnicalStatus.Operational, 0f, 0f, 0.5f, true },
		{ TechnicalStatus.Damaged, 0f, 0.5f, 0.7f, true },
		{ TechnicalStatus.Critical, 0f, 0.7f, 0.9f, true },
		{ TechnicalStatus.Broken, 0f, 0.9f, 1f, true }
	};

	/// <summary>
	/// Multiplied into every damage step in IncreaseDamage, keyed by the machine's current power
	/// level status.
	/// </summary>
	[SerializeField] private EnumValueList<PowerLevelStatus, float> _powerLevelModifiers = new(0f);
	[SerializeField] private ActionStat _repairStat;

	[SerializeField, Range(0.1f, 20f)] 
	private float _damageInterval;
	[SerializeField, Range(0.001f, 1f)] 
	private float _damageModifier;
	private bool _isWorking;
	private Machine _machine;

	/// <summary>
	/// Holds the average value of active, unlocked elements, rewritten on every UpdateDamageLevel
	/// call.
	/// </summary>
	private ReferenceValue<float> _damageLevel = new(0);
	private PowerLevelStatus _currentPowerLevelStatus = new();

	
	[SerializeField] private bool _showSteamFarts = false;
	[SerializeField] private SteamFartGenerator _steamFartGenerator;
	[SerializeField] private bool _debugMainDamageLevel;
	[SerializeField] private bool _debugElementsDamageLevels;
	#endregion

	#region Properties

	public bool IsOperational =>
	_technicalThresholds.GetKeyByRange(_damageLevel.Value) is not TechnicalStatus.Broken;
	/// <summary>
	/// Counts as repaired once the average is within 0.01 of its minimum.
	/// </summary>
	public bool FullyRepaired => Mathf.Abs(_damageLevel.Value - _damageLevel.Min) < 0.01f;
	public TechnicalStatus TechnicalStatus =>
	_technicalThresholds is { Count: > 0 } ? _technicalThresholds.GetKeyByRange(_damageLevel.Value) : TechnicalStatus.None;
	/// <summary>
	/// Converts the 0–1 average to a percentage: 0.456 rounds to 46.
	/// </summary>
	public int DamageLevel => Mathf.Clamp(Mathf.RoundToInt(_damageLevel.Value * 100), 0, 100);
	public EnumValueList<TechnicalStatus, float> TechnicalThresholds => _technicalThresholds;
	public ServiceLocator MyServiceLocator { get; set; }
	public List<MaintenanceElement> MaintenanceElements => _maintenanceElements;
	public Machine Machine => _machine;

	#endregion

	#region UnityFunctions

	private void Awake()
	{
		if (_maintenanceElementsParent == null)
		{
			return;
		}
		
		// Inactive children are included, and they are appended to any elements already in the
		// serialized list.
		_maintenanceElements.AddRange(_maintenanceElementsParent.GetComponentsInChildren<MaintenanceElement>(true).ToList());
		
		if (_maintenanceElements is not { Count: > 0 })
		{
			return;
		}

		foreach (var maintenanceElement in _maintenanceElements)
		{
			maintenanceElement.RegisterMaintenanceController(this);
			maintenanceElement.StartVisualizing();
			// Any element value change recomputes the average; the two handler arguments are
			// ignored by UpdateDamageLevel.
			maintenanceElement.Value.OnValueChanged += UpdateDamageLevel;
		}
	}

	private void Start()
	{
		if (_maintenanceElements is not { Count: > 0 })
		{
			return;
		}

		if (_repairStat != null)
		{
			// A single stat data instance is shared by every element's handler.
			MaintenanceControllerStatData statData = new(this);
			foreach (MaintenanceElement maintenanceElement in _maintenanceElements)
			{
				// The repair stat is recorded each time any element's value reaches its minimum.
				maintenanceElement.Value.OnReachedMinValue += () =>
				{
					ApplyStat(_repairStat, statData);
				};
			}
		}
	}

	#endregion

	#region PublicFunctions

	public void RegisterMachine(Machine machine)
	{
		if (machine == null)
		{
			return;
		}
		
		// A machine without a working flag leaves this controller unbound.
		if (machine.IsWorking == null)
			return;

		_machine = machine;
		_machine.OnPowerLevelStatusChanged += UpdatePowerLevelStatus;
		_machine.IsWorking.OnValueChanged += ValueChanged;
		// Reads the current status now, because the event only reports later changes.
		UpdatePowerLevelStatus(_machine.CurrentPowerLevelStatus);
	}
	
	private void UpdatePowerLevelStatus(PowerLevelStatus status)
	{
		_currentPowerLevelStatus = status;
	}
	
	private void ValueChanged(bool isWorking)
	{
		// Repeated notifications with the same state return here, so InvokeRepeating is not
		// stacked.
		if (isWorking == _isWorking)
		{
			return;
		}
		
		// Only active and enabled elements start or stop their visualization.
		List<MaintenanceElement> elementsToVisualize = _maintenanceElements
		.Where(maintenanceElement => maintenanceElement.isActiveAndEnabled).ToList();

		if (isWorking)
		{
			if (_isWorking)
			{
				return;
			}

			_isWorking = true;
			elementsToVisualize.ForEach(element => element.StartVisualizing());
			
			// Zero delay makes the first damage tick happen at once, then every _damageInterval
			// seconds.
			InvokeRepeating(nameof(IncreaseDamage), 0f, _damageInterval);
		}
		else
		{
			if (!_isWorking)
			{
				return;
			}

			_isWorking = false;
			
			elementsToVisualize.ForEach(element => element.StopVisualizingRotation());
			
			CancelInvoke(nameof(IncreaseDamage));
		}
	}

	#endregion

	#region PrivateFunctions
	
	private void IncreaseDamage()
	{
		if (_maintenanceElements is not { Count: > 0 })
		{
			return;
		}
		
		// Stops early when every element is already at maximum or is locked.
		if (_maintenanceElements.All(maintenanceElement => !maintenanceElement.CanBeDamaged))
		{
			return;
		}
		
		// Get a `_maintenanceElements` and remove elements that can't be damaged
		List<MaintenanceElement> elements = _maintenanceElements
		.Where(maintenanceElement => maintenanceElement.CanBeDamaged && maintenanceElement.isActiveAndEnabled).ToList();
		
		// The second filter also drops inactive elements, so the list can still end up empty.
		if (elements.Count == 0)
		{
			return;
		}
		
		// Select a random element from the filtered list
		MaintenanceElement randomElement = elements[Random.Range(0, elements.Count)];
		
		if (randomElement == null)
		{
			return;
		}
		
		// With a damage modifier of 0.01 and a power modifier of 1.5, the element's value rises by
		// 0.015.
		randomElement.IncreaseDamage(_damageModifier * _powerLevelModifiers.GetValue(_currentPowerLevelStatus));
		
		if (_showSteamFarts && 
		    _steamFartGenerator != null && 
		    randomElement.TryGetComponent(out SteamFartPoint steamFartPoint))
		{
			_steamFartGenerator.UpdateIntensity(steamFartPoint, randomElement.Value.Value);
		}
		
		// Recomputes the average after the damage step.
		UpdateDamageLevel(0f, 0f);
	}

	//This function updates damage level based on `_maintenanceElements` damage
	public void UpdateDamageLevel(float a = 0f, float value = 0f)
	{
		if (_maintenanceElements == null || _maintenanceElements.Count <= 0)
		{
			_damageLevel.Value = 0;
			return;
		}

		List<MaintenanceElement> activeMaintenanceElements = _maintenanceElements
		.Where(maintenanceElement => maintenanceElement.isActiveAndEnabled && maintenanceElement.IsUnlocked).ToList();
		
		// Three active, unlocked elements at 0.2, 0.4 and 0.9 give an average of 0.5. The debug
		// log below lists every element, including inactive and locked ones.
		_damageLevel.Value = activeMaintenanceElements.Count > 0
			? activeMaintenanceElements.Sum(element => element.Value.Value) / activeMaintenanceElements.Count
			: 0f;

		if (_machine != null)
		{
			_machine.UpdateInfo();
		}

		// Logging happens only when at least one of the debug flags is set.
		if (!_debugMainDamageLevel && !_debugElementsDamageLevels) return;
		
		string log = string.Empty;
		
		if (_debugMainDamageLevel)
		{
			log += $"Damage level: {_damageLevel.Value} " + $"({Utilities.GetPercentageOf(_damageLevel.Value,_damageLevel.Max)}%)\n";
		}
		
		if (_debugElementsDamageLevels)
		{
			foreach (MaintenanceElement maintenanceElement in _maintenanceElements)
			{
				log += $"{maintenanceElement.name} damage level: {maintenanceElement.Value.Value} " + $"({Utilities.GetPercentageOf(maintenanceElement.Value.Value,maintenanceElement.Value.MaxValue)}%)\n";
			}
		}
		
		Debug.Log(log);
	}
	
	private void ApplyStat(ActionStat actionStat, AActionStatData statData = null)
	{
		if (actionStat == null)
		{
			return;
		}

		// A null stat data selects the AddStat overload that takes only the stat.
		if (statData == null)
		{
			_statsManager.AddStat(actionStat);
		}
		else
		{
			_statsManager.AddStat(actionStat, statData);
		}
	}
	#endregion
}
