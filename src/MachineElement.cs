/*
 * Base behaviour for a machine control that holds a ClampedValue. Subclasses turn that value into
 * motion through UpdateElement. CustomAwake looks up the tooltip and info components, and
 * Initialize then restores the saved value, builds the step table and runs the SetStartParameters
 * hook. Values change either at once or through a coroutine (ChangeValue, Use, Perform), or
 * through DOTween tweens that snap to steps or return to zero. Listed connected controllers mirror
 * this Value through OnValueChanged. The element registers with the AI usable items manager on
 * awake, initialize and enable, and unregisters on disable and destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BELMETO.VirtualControllers;
using DG.Tweening;
using ObbeRelLogger;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;
using LogType = ObbeRelLogger.LogType;

public abstract class MachineElement : MonoBehaviour, IControllable, ILogger, IAwake, IControllableByAI, IInteractable, IAIUsable, IServiceLocatorComponent, IUsableByAI<float>, IUsableByAI
{
    [HeaderAttribute("Controller Value")]
    public ClampedValue Value = new(0, 1, 1);
    public bool InUsing;

    [SerializeField] protected bool _usableWhenMachineIsWorking = true;
    
    [Tooltip("Number of steps for the controller. " +
                    "If the list is empty, the controller will be divided into equal steps using the steps count.")]
    [SerializeField] protected int _stepsCount = 2;
    [SerializeField] protected bool _assistedSteps = true;
    /// <summary>
    /// Length in seconds of the snap tween in MoveToClosestStep.
    /// </summary>
    [SerializeField] [Range(0.01f, 5f)] protected float _stepAssistDuration = 0.2f;
    public UnityEvent OnChangeValue;

    [Space(10)]
    [SerializeField] protected bool _showProgressBar;
    [SerializeField] protected Transform _controllerTransform;
    /// <summary>
    /// Initialize flips the sign of this value when _reverseControls is set.
    /// </summary>
    [SerializeField, Range(0f, 1f)] protected float _controllerSensitivity;
    [SerializeField, Range(0f, 10f)] protected float _controllerSensitivityForGamepad;
    [SerializeField] protected bool _reverseControls;
    [SerializeField] protected bool _backToPosition;
    [SerializeField] protected Machine _machine;
    [SerializeField] protected bool _hasConnectedControllers;
    [Tooltip("List of connected controllers which value will be changed when this controller value is changed.")]
    [SerializeField] private List<MachineElementController> _connectedControllers;
    [SerializeField] protected bool _hasSteps;
    [Tooltip("List of steps for the controller. " +
        "If the list is empty, the controller will be divided into equal steps using the steps count.")]
    [SerializeField] private List<float> _stepsList;

    
    /// <summary>
    /// Maps a step index to its value. Once it is filled, CalculateSteps never rebuilds it.
    /// </summary>
    private Dictionary<int, float> _stepsDictionary = new();
    private ShowControllerInfo _controllerInfo;
    /// <summary>
    /// Spacing between steps, used as the full width of each step's match window in
    /// TryGetCurrentStep.
    /// </summary>
    private float _stepValue;
    private bool _connectValueChangeToUpdateElement;
    private ItemDataContainer _itemDataContainer;
    private Coroutine _changeValueOverTimeCoroutine;

    protected ITooltipPoint _tooltipPoint;
    protected bool _isInUse;
    protected bool _isValueChangingOverTime;
    /// <summary>
    /// True while any input is held.
    /// </summary>
    protected bool _isDuringControl => _input != Vector2.zero;
    protected Vector2 _input = Vector2.zero;

    //Properties
    [field: ServiceLocatorComponent(true, false)]
    public ObbeRelLogger.Logger Logger { get; set; }
    public string ID => _itemDataContainer != null ? _itemDataContainer.ItemData.Id : gameObject.name;
    public bool BackToPosition => _backToPosition;
    public ServiceLocator MyServiceLocator { get; set; }
    public Action OnControllingStarted { get; set; }
    public Action OnControllingFinished { get; set; }
    public Action OnControllingInterrupted { get; set; }
    public Action OnPlayerUnlocked { get; set; }
    [field: SerializeField]
    public bool IsControllableByAI { get; set; }
    [field: SerializeField]
    public bool IsUsableByAI { get; set; }
    [field: SerializeField]
    public bool HasAdditionalOperations { get; set; }
    [field: SerializeField]
    public bool ClampRangeToCurrentValue { get; set; }
    [field: SerializeField]
    public List<AdditionalOperation> AdditionalOperations { get; set; }
    public ReferenceValue ValueForAI { get; set; }
    public Action OnDisconnectValue { get; set; }
    [field: SerializeField]
    public List<FailureReason> IgnoreReasons { get; set; }

    //Methods
    public void RegisterMachine(Machine machine)
    {
        // Only the first machine registered is kept. Later calls are ignored.
        if (_machine != null)
            return;
        _machine = machine;
        Logger?.Log(LogType.Log, "MachineElementController", this, $"The {machine} is register in {transform.name}({this})");

    }
    
    protected virtual void SetStartParameters()
    {
        
    }

    private void Awake()
    {
        (this as ILogger).TryRegisterLogger();
    }

    public virtual void Initialize(MachineElementControllerSaveData save)
    {
        // Starts from 0, so a null save leaves the control at zero.
        Value.Value = 0;
        if (save != null)
            Value.Value = save.Value;
        // The flip happens on every call to Initialize.
        if (_reverseControls)
            _controllerSensitivity *= -1;
        
        // Steps are built from MaxValue as it is before SetStartParameters, since subclasses may
        // change the range there.
        CalculateSteps();
        SetStartParameters();
        
        MyServiceLocator.TryGetServiceLocatorComponent(out _itemDataContainer, false, true);
        // _controllerInfo is only set by CustomAwake, so that method must run first or the info
        // text never refreshes.
        if (_controllerInfo != null)
            OnChangeValue.AddListener(() => _controllerInfo.UpdateText());
        RegisterUsableItem();
    }

    public virtual void CustomAwake()
    {
        MyServiceLocator.TryGetServiceLocatorComponent(out _tooltipPoint, true, false);
        MyServiceLocator.TryGetServiceLocatorComponent(out _controllerInfo, true, false);
        (this as IAIUsable).ConnectValue(Value);
        
        RegisterUsableItem();
    }

    protected virtual void OnEnable()
    {
        TryConnectControllers();
        RegisterUsableItem();
        
        // Fills the item data lazily when Initialize has not yet found it.
        if (_itemDataContainer == null && MyServiceLocator != null)
            MyServiceLocator.TryGetServiceLocatorComponent(out _itemDataContainer, false, true);
    }

    protected virtual void OnDisable()
    {
        // OnDisable and OnDestroy can both run. Removing a handler that is not subscribed does
        // nothing in C#.
        DisconnectControllers();
        UnregisterUsableItem();
    }

    protected virtual void OnDestroy()
    {
        DisconnectControllers();
        UnregisterUsableItem();
    }

    public virtual void ControlObject(IVirtualController controller)
    {
        
    }

    public virtual void OnControllingEntered(IVirtualController controller)
    {
        
    }

    public virtual void OnControllingExited(IVirtualController controller)
    {
        
    }

    public virtual void StartUseController()
    {
        InUsing = true;
        Logger?.Log(LogType.Log, "MachineElementController", this, $"Used controller({this})");
    }
    

    public virtual bool TryGetAdditionalInfo(out string additionalInfo)
    {
        additionalInfo = string.Empty;
        return false;
    }

    /// <summary>
    /// _isInUse tracks player use, while InUsing is also set by StartUseController and by the timed
    /// value change. StopUse clears both.
    /// </summary>
    public virtual void StartUse()
    {
        _isInUse = true;
        Logger?.Log(LogType.Log, "MachineElementController", this, $"Start use {transform.name}");
        OnControllingStarted?.Invoke();
    }
    
    public virtual void StopUse()
    {
        _isInUse = false;
        InUsing = false;        
        Logger?.Log(LogType.Log, "MachineElementController", this, $"Stop use {transform.name}");
        OnControllingFinished?.Invoke();
    }

    #region Steps
    
    /// <summary>
    /// Returns true only when it built a non-empty table in this call. Example with 5 steps and max
    /// 1: _stepValue is 0.25 and the steps are 0, 0.25, 0.5, 0.75, 1. Steps always start at 0, not
    /// at MinValue.
    /// </summary>
    private bool CalculateSteps()
    {
        if (_stepsDictionary != null && _stepsDictionary.Count > 0)
            return false;
        if (Value.MaxValue <= 0)
            return false;
        
        // _stepValue is set to MaxValue even when steps are off.
        _stepValue = Value.MaxValue;

        if (!_hasSteps)
            return false;
        //target - split into not-the-same-steps
        if (_stepsList != null && _stepsList.Count > 0)
        {
            _stepsDictionary = Utilities.ConvertToDictionary(_stepsList, true);
            return _stepsDictionary != null && _stepsDictionary.Count > 0;
        }
        if (_stepsCount <= 0)
            return false;
        if (_stepsCount <= 2)
        {
            // With two steps the spacing is the full max, but _stepValue is half of it, which
            // narrows the match windows.
            _stepValue = Value.MaxValue / 2;
            _stepsDictionary.Add(0, 0);
            _stepsDictionary.Add(1, Value.MaxValue);
            return _stepsDictionary != null && _stepsDictionary.Count > 0;
        }
        //target - split into the same steps
        _stepValue = Value.MaxValue / (_stepsCount - 1);
        for (int i = 0; i < _stepsCount; i++)
        {
            _stepsDictionary.Add(i, _stepValue * i);
        }
        // The last step is set to MaxValue exactly, so rounding in the division cannot leave it
        // short of the end.
        _stepsDictionary[_stepsCount - 1] = Value.MaxValue;
        return _stepsDictionary != null && _stepsDictionary.Count > 0;
    }

    #endregion

    public virtual void ChangeValue(float value, bool changeOverTime = false, bool isFirstMove = false)
    {
        if (changeOverTime)
        {
            // While a timed change is running, later requests are dropped, so the first target
            // wins.
            if(_isValueChangingOverTime)
                return;
            StopChangingValueOverTime();
            _changeValueOverTimeCoroutine = StartCoroutine(ChangeValueOverTimeCoroutine(value));
            return;
        }
        Value.Value = value;
        UpdateElement();
    }

    public void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand, float valueToPass)
    {
        // Unlike Use, this does not check IsUsableByAI.
        ChangeValue(valueToPass, true);
    }

    public virtual void Use(float valueToPass)
    {
        if (!IsUsableByAI)
            return;
        ChangeValue(valueToPass, true);
    }

    private IEnumerator ChangeValueOverTimeCoroutine(float value)
    {
        if (_isValueChangingOverTime)
            yield break;
        InUsing = true;
        _isValueChangingOverTime = true;
        while (!Mathf.Approximately(Value.Value, value))
        {
            // MoveTowards with deltaTime moves one unit per second. For example, going from 0 to 1
            // takes about one second.
            Value.Value = Mathf.MoveTowards(Value.Value, value, Time.deltaTime);
            UpdateElement();
            yield return null;
        }

        _isValueChangingOverTime = false;
        InUsing = false;
        // StopUse fires OnControllingFinished when the target is reached.
        StopUse();
    }

    protected bool TryGetCurrentStep(out int currentStep)
    {
        currentStep = -1;
        if (!_hasSteps)
            return false;
        if (_stepsDictionary == null || _stepsDictionary.Count <= 0)
            return false;
        foreach (var pair in _stepsDictionary)
        {
            var lowerValue = Utilities.GetValueFromPercentage(Value.MaxValue,
                Utilities.GetPercentageOf(pair.Value - _stepValue / 2f, Value.MaxValue));
            var upperValue = Utilities.GetValueFromPercentage(Value.MaxValue,
                Utilities.GetPercentageOf(pair.Value + (_stepValue / 2f), Value.MaxValue));
            // Strict bounds mean a value lying exactly on a window edge matches no step.
            if (Value.Value > lowerValue && Value.Value < upperValue)
            {
                currentStep = pair.Key;
                return true;
            }
        }
        return false;
        
    }

    public void MoveToClosestStep()
    {
        if (!_assistedSteps)
            return;
        if (!_hasSteps)
            return;
        if (_stepsDictionary == null || _stepsDictionary.Count <= 0)
        {
            if (_stepsList != null && _stepsList.Count > 0 || _stepsCount > 0)
            {
                if (!CalculateSteps())
                    return;
            }
        }
        if (_controllerTransform == null)
            return;
        
        // Starts with the last step as the candidate. The strict comparison keeps whichever
        // equally near step was found first. Example: with steps 0, 0.5, 1 and value 0.25, the
        // candidate moves from 1 to 0, and 0.5 does not replace it.
        var closestValue = _stepsDictionary.Last().Value;

        var currentValue = Value.Value;
        foreach (var pair in _stepsDictionary)
        {
            //returning closest valid value
            if (Mathf.Abs(currentValue - pair.Value) < Mathf.Abs(currentValue - closestValue))
            {
                closestValue = pair.Value;
            }
        }

        
        // Tweens a local copy and writes it into Value on every update, so UpdateElement moves the
        // transform along the way.
        DOTween.To(() => currentValue, setter => { currentValue = setter; }, closestValue, _stepAssistDuration).OnUpdate(() =>
        {
            Value.Value = currentValue;
            UpdateElement();
        });
    }

    public virtual void BackToStartPosition()
    {
        StopChangingValueOverTime();
        
        var currentValue = Value.Value;
        // Returns to 0 over one second, not to MinValue. For a two-sided lever, 0 is the middle.
        DOTween.To(() => currentValue, ( x )=> {currentValue = x;}, 0, 1).OnUpdate(() =>
        {
            Value.Value = currentValue;
            UpdateElement();
        });
    }

    private void StopChangingValueOverTime()
    {
        // Both the flag and the handle are cleared, so a new timed change can start afterwards.
        if (!_isValueChangingOverTime && _changeValueOverTimeCoroutine == null)
            return;
        if (_changeValueOverTimeCoroutine != null)
            StopCoroutine(_changeValueOverTimeCoroutine);
        _changeValueOverTimeCoroutine = null;
        _isValueChangingOverTime = false;
    }

    protected virtual void ResetLocalPosition()
    {
        if (_controllerTransform == null)
            return;
        _controllerTransform.localPosition = Vector3.zero;

    }

    public virtual void CheckControllerIsInUse(ReferenceValue<bool> available)
    {
        if (!InUsing)
        {
            available.Value = false;
            return;
        }
        available.Value = true;
    }

    public virtual bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null, ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        failureReasons = new HashSet<FailureReason>();
        // Blocks use while the machine runs, unless the element is marked usable during work.
        if (_machine != null && !_usableWhenMachineIsWorking && _machine.IsWorking.Value)
            failureReasons.Add(FailureReason.IsWorking);
        // The inventory check applies only when the caller has an IAI component. It fails when the
        // hand holds a real item rather than an EmptyHand.
        if (caller != null && caller.TryGetServiceLocatorComponent<IAI>(out var aiCaller, true, true))
        {
            if (Utilities.IsItemInInventory(_playerManager, itemInHand) 
                && itemInHand != null 
                && itemInHand.TryGetServiceLocatorComponent<ItemDataContainer>(out var itemData, true, true) 
                && itemData.ItemData != null
                && !(itemData.ItemData is EmptyHand))
                failureReasons.Add(FailureReason.InInventory);
        }

        return failureReasons.Count == 0;
    }
    
    /// <summary>
    /// Makes this element follow another value: each change is copied in, and UpdateElement is
    /// triggered.
    /// </summary>
    public void TryConnectController(ClampedValue value)
    {
        ConnectValueChangeToUpdateElement(true);
        value.OnValueChanged += UpdateValueOfConnectedController;
    }
    
    private void TryConnectControllers()
    {
        if (!_hasConnectedControllers || _connectedControllers == null || _connectedControllers.Count <= 0)
            return;
        
        foreach (var controller in _connectedControllers)
        {
            controller.ConnectValueChangeToUpdateElement(true);
            Value.OnValueChanged += controller.UpdateValueOfConnectedController;
        }
    }

    private void DisconnectControllers()
    {
        if (!_hasConnectedControllers  || _connectedControllers == null || _connectedControllers.Count <= 0)
            return;
        
        foreach (var controller in _connectedControllers)
        {
            controller.ConnectValueChangeToUpdateElement(false);
            Value.OnValueChanged -= controller.UpdateValueOfConnectedController;
        }
    }

    public void UpdateValueOfConnectedController(float oldValue, float newValue)
    {
        Value.Value = newValue;
        //connection is for updating in general, even though at this point it doesn't make any difference
    }

    public void ConnectValueChangeToUpdateElement(bool connect)
    {
        _connectValueChangeToUpdateElement = connect;
        if (_connectValueChangeToUpdateElement)
        {
            // Each call with true adds another subscription.
            Value.OnValueChanged += (oldValue, newValue) => { UpdateElement();};
        }
    }

    public virtual void UpdateElement()
    {
        
    }

    public virtual List<AdditionalInfoFieldContent> GetControllerInfo()
    {
        var viewContent = new List<AdditionalInfoFieldContent>();

        // The percentage is NormalizedValue times 100, so a normalized 0.4 shows as 40.
        var valueParam = new TranslationParameter(TranslationKeys.ValueKey, Value.NormalizedValue() * 100);
        
        if (_controllerInfo != null && _controllerInfo.TryGetAdditionalInfo(out var additionalInfo))
        {
            var additionalInfoInformation = new AdditionalInfoFieldContent(additionalInfo + ":", string.Empty);
            viewContent.Add(additionalInfoInformation); 
        }
        // The closed threshold compares the raw Value, not the normalized one.
        var value = new AdditionalInfoFieldContent(Value.Value > 0.01f ?  $"{TranslationKeys.Translate(TranslationKeys.OpenedTo, valueParam)}" : 
            $"{TranslationKeys.Closed}", string.Empty);
        viewContent.Add(value);

        return viewContent;
    }

    public virtual void RegisterUsableItem()
    {
        if (_aiUsableItemsManager == null)
            return;
        // Registers only when the manager was injected and an AI flag is set. Unregistering
        // happens regardless of the flags.
        if (!IsUsableByAI && !IsControllableByAI)
            return;
        _aiUsableItemsManager.RegisterItem(this);
    }

    public virtual void UnregisterUsableItem()
    {
        if (_aiUsableItemsManager == null)
            return;
        _aiUsableItemsManager.UnregisterItem(this);
    }

    /// <summary>
    /// Filled through the ServiceLocatorComponent attribute. The register methods check for null
    /// before use.
    /// </summary>
    [ServiceLocatorComponent(true, false)]
    protected PlayerManager _playerManager;
    [ServiceLocatorComponent(true, false)]
    protected AIUsableItemsManager _aiUsableItemsManager;
}
