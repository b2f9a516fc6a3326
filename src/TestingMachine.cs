/*
 * Runs a pressure-driven processing loop for a loaded chocolate ingredient. Chocolate used with
 * the tank item loads an empty machine; used with the valve item on a loaded machine, it empties
 * the machine and resets scoring. Button, controller and emergency inputs tween the pressure with
 * DOTween. Every tween step updates the barometer and visuals and starts or stops the machine, and
 * a finished tween starts a periodic pressure drop. While pressure stays above zero, Process
 * scores each second by the hardness range that holds the pressure and decides when the chocolate
 * is ready or burnt.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;

public class TestingMachine : Machine
{
    #region Processing
    [Header("Process Settings")]
    [SerializeField]
    private int _minProcessTime;
    [SerializeField]
    private int _maxProcessTime;
    /// <summary>
    /// Once the Bad points reach this count, progress jumps past _maxProcessTime, so the next tick
    /// takes the burnt branch.
    /// </summary>
    [SerializeField]
    private int _maxBadPoints;
    #endregion

    #region Pressure
    [Space(10)]
    [Header("Pressure Settings")]
    [SerializeField]
    private float _pressureNoneChocolateDropMultiplier;
    [Space(10)]
    [SerializeField]
    private float _pressureDropValue;
    [SerializeField]
    private float _pressureDropDelay;
    [Space(10)]
    [SerializeField]
    private float _maxPressure;
    [SerializeField]
    private float _minPressure;
    [Space(10)]
    [SerializeField]
    private float _butonnPressureValue;
    [Space(10)]
    [Header("References")]
    [SerializeField]
    private MachineElementController _pressureController;
    [SerializeField]
    private BarometerController _pressureBarometer;
    [SerializeField]
    private VisualsController _visualsController;
    [SerializeField]
    private VisualsController _emergencyVisualsController;
    #endregion

    #region Ranges
    [Space(10)]
    [Header("Ranges and points")]
    [Space(10)]
    [SerializeField]
    private ValueRange[] _valueRanges; 
    #endregion

    #region Points system
    [Space(10)]
    [SerializeField]
    private HardnessPointsHandler _hardnessPoints;
    #endregion

    #region Items data
    [Space(10)]
    [Header("Items data")]
    [SerializeField]
    private ItemData _tankItemData;
    [SerializeField]
    private ItemData _valveItemData;
    #endregion

    /// <summary>
    /// Clamped to _minPressure.._maxPressure by each tween step and each drop step; any value above
    /// zero keeps the machine running.
    /// </summary>
    private float _pressure;

    private bool _machineIsOn;
    /// <summary>
    /// Set while Process runs so that StartMachine, called on every pressure update, does not start
    /// it again.
    /// </summary>
    private bool _startProcess;
    /// <summary>
    /// Seconds counted by Process; ClearChocolateTank resets it to zero.
    /// </summary>
    private int _processProgress;

    private IngredientParameters _chocolate;

    private Hardness _hardness;

    private Coroutine _processCoroutine;
    private Coroutine _pressureDropCoroutine;

    /// <summary>
    /// The current pressure tween; it is killed before a new one is built so that only one tween
    /// writes _pressure.
    /// </summary>
    private Sequence sequence;

    /// <summary>
    /// Accepts only IngredientChocolate from a caller exposing an ItemDataContainer. The tank item
    /// loads an empty machine, the valve item empties a loaded one, and every other pairing returns
    /// false.
    /// </summary>
    public override bool UseIngredientOnMachine(Ingredient ingredient, ServiceLocator caller)
    {
        IngredientChocolate chocolate = ingredient as IngredientChocolate;
        if(chocolate != null)
        {
            if(!caller.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer, false, false)) return false;

            if(_chocolate == null && itemDataContainer.ItemData == _tankItemData)
                return FillMachine(chocolate);

            if(_chocolate != null && itemDataContainer.ItemData == _valveItemData)
                return FillChocolateTanlk(chocolate);
        }

        return false;
    }

    /// <summary>
    /// Only the parameters are kept; StartMachine and PressureDrop test them for null to know
    /// whether chocolate is loaded.
    /// </summary>
    private bool FillMachine(IngredientChocolate chocolate)
    {
        _chocolate = chocolate.IngredientParameters;
        return true;
    }

    /// <summary>
    /// Empties the loaded chocolate and resets hardness scoring and progress through
    /// ClearChocolateTank, or sends a warning and returns false when nothing is loaded.
    /// </summary>
    private bool FillChocolateTanlk(IngredientChocolate chocolate)
    {
        if(chocolate == null || _chocolate == null)
        {
            _notificationsSystem.SendSideNotification("Brak czekolady!", NotificationType.Warning);
            return false;
        }

        ClearChocolateTank();

        _notificationsSystem.SendSideNotification("Zbiornik na czekoladę napełniony", NotificationType.Information);
        return true;
    }

    /// <summary>
    /// For chocolate, the tank item reports whether chocolate is loaded, and the valve item reports
    /// true while the machine is on or else whether the machine is empty.
    /// </summary>
    public override bool CheckIngredientInMachine(Ingredient ingredient, ServiceLocator caller)
    {
        if(!caller.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer, false, false)) return false;

        if(ingredient as IngredientChocolate != null)
        {
            if(itemDataContainer.ItemData == _tankItemData)
            {
                return _chocolate != null;
            }
            else if(itemDataContainer.ItemData == _valveItemData)
            {
                if(_machineIsOn) return true;
                return _chocolate == null;
            }
        }

        // Other ingredients or items fall through to the base check, which receives a null caller.
        return base.CheckIngredientInMachine(ingredient, null);
    }

    #region Pressure control
    /// <summary>
    /// The barometer gets pressure as a fraction of the maximum (e.g. 30 of 60 shows 0.5), and the
    /// visual intensity gets half the pressure.
    /// </summary>
    private void OnChangedPressure()
    {
        _pressureBarometer.SetValue(_pressure / _maxPressure);
        _visualsController.SetVisualParameter("Intensity", _pressure / 2);

        // Each call starts or stops the machine, so the machine state follows the newest pressure
        // value.
        if(_pressure > 0)
            StartMachine();
        else
            StopMachine();
    }

    public void SetPressureButton()
    {
        // The target is not clamped here; e.g. pressure 58, max 60 and button value 5 give target
        // 63 over 5 seconds, and each step clamps the result to 60.
        float specificValue = _pressure + _butonnPressureValue;

        SetPressure(specificValue, UnityEngine.Mathf.Abs(_pressure - specificValue));
    }

    public void SetPressure()
    {
        // Maps the controller's fraction to pressure, e.g. 0.25 with a maximum of 80 gives 20; the
        // tween then lasts as many seconds as the pressure changes.
        float specificValue = _pressureController.Value.Value * _maxPressure;

        SetPressure(specificValue, UnityEngine.Mathf.Abs(_pressure - specificValue));
    }

    /// <summary>
    /// Tweens a local copy from the current pressure to the target over delayValue seconds with
    /// linear easing, so a zero change gives a zero-length tween.
    /// </summary>
    private void SetPressure(float pressureValue, float delayValue)
    {
        float target = pressureValue;
        float currentPressure = _pressure;
        float delay = delayValue;

        sequence.Kill();
        sequence = DOTween.Sequence();
        sequence.Append(DOTween.To(() => currentPressure, value => currentPressure = value, target, delay)
        .SetEase(Ease.Linear)
        .OnUpdate(() =>
        {
            // Keeps PressureDrop from lowering _pressure while the tween is writing it; completion
            // restarts the drop.
            StopPressureDrop();

            _pressure = currentPressure;
            _pressure = UnityEngine.Mathf.Clamp(_pressure, _minPressure, _maxPressure);
            OnChangedPressure();
        })
        .OnComplete(() =>
        {
            StartPressureDrop();
        }));
    }

    /// <summary>
    /// Starts Process only when chocolate is loaded and no process runs; stopping a leftover
    /// coroutine first keeps a single Process alive.
    /// </summary>
    private void StartMachine()
    {
        if(_chocolate != null && !_startProcess)
        {
            if(_processCoroutine != null) StopCoroutine(_processCoroutine);
            _processCoroutine = StartCoroutine(Process());
        }

        if(_machineIsOn) return;

        _machineIsOn = true;
    }
    
    /// <summary>
    /// Process is stopped outright and cannot reach its own reset, so _startProcess is cleared here
    /// to let the next start run it again.
    /// </summary>
    private void StopMachine()
    {
        if(!_machineIsOn) return;
        
        _machineIsOn = false;
        _startProcess = false;

        StopPressureDrop();
        if(_processCoroutine != null) StopCoroutine(_processCoroutine);
    }

    private void StartPressureDrop()
    {
        StopPressureDrop();
        _pressureDropCoroutine = StartCoroutine(PressureDrop());
    }

    private void StopPressureDrop()
    {
        if(_pressureDropCoroutine != null) StopCoroutine(_pressureDropCoroutine);
    }

    /// <summary>
    /// E.g. pressure 10, drop value 2 and a delay of 1 second reach 0 after five ticks if the
    /// minimum allows it; OnChangedPressure then calls StopMachine, which stops this loop.
    /// </summary>
    private IEnumerator PressureDrop()
    {
        while(_machineIsOn)
        {
            yield return new WaitForSeconds(_pressureDropDelay);

            if(_chocolate == null)
            {
                _pressure -= _pressureDropValue * _pressureNoneChocolateDropMultiplier;
            }
            else
            {
                _pressure -= _pressureDropValue;
            }

            _pressure = UnityEngine.Mathf.Clamp(_pressure, _minPressure, _maxPressure);
            OnChangedPressure();

            // Writes the fraction back to the controller so that its position follows the dropped
            // pressure.
            _pressureController.ChangeValue(_pressure / _maxPressure, false, false);
        }
    }
    #endregion

    #region Process
    /// <summary>
    /// Ticks once per second while the machine is on. E.g. with min 10 and max 20, ticks 11 to 19
    /// announce ready and take the highest-scoring hardness, and from tick 21 each tick marks the
    /// chocolate as burnt.
    /// </summary>
    private IEnumerator Process()
    {
        _startProcess = true;

        while(_machineIsOn)
        {
            yield return new WaitForSeconds(1);

            _processProgress++;

            //Process exceeded max duration time
            if(_processProgress > _maxProcessTime)
            {
                // Wipes all scores and leaves a single Bad point before picking the hardness.
                _hardnessPoints.ClearAll();
                _hardnessPoints.Points.FirstOrDefault(point => point.Hardness == Hardness.Bad).Value++;

                _hardness = _hardnessPoints.FindHightPoint();
                
                _notificationsSystem.SendSideNotification("Czekolada spalona!", NotificationType.Warning);
            }
            else
            {
                if(_valueRanges.FirstOrDefault(range => range.Hardness == Hardness.Normal).CheckIsInRange(_pressure))
                {
                    _hardnessPoints.Points.FirstOrDefault(point => point.Hardness == Hardness.Normal).Value++;
                }
                else if(_valueRanges.FirstOrDefault(range => range.Hardness == Hardness.Delicate).CheckIsInRange(_pressure))
                {
                    _hardnessPoints.Points.FirstOrDefault(point => point.Hardness == Hardness.Delicate).Value++;
                }
                else if(_valueRanges.FirstOrDefault(range => range.Hardness == Hardness.Crunchy).CheckIsInRange(_pressure))
                {
                    _hardnessPoints.Points.FirstOrDefault(point => point.Hardness == Hardness.Crunchy).Value++;
                }
                else
                {
                    _hardnessPoints.Points.FirstOrDefault(point => point.Hardness == Hardness.Bad).Value++;
                    if(_hardnessPoints.Points.FirstOrDefault(point => point.Hardness == Hardness.Bad).Value >= _maxBadPoints)
                    {
                        //Chocolate is burnt
                        _processProgress = _maxProcessTime+1;
                    }
                }
            }

            if(_processProgress > _minProcessTime && _processProgress < _maxProcessTime)
            {
                // SEND NOTIFICATION -> Chocolate is ready
                _notificationsSystem.SendSideNotification("Czekolada gotowa!", NotificationType.Information);

                _hardness = _hardnessPoints.FindHightPoint();
            }
        }

        _startProcess = false;
    }

    public void PressEmergencyButton()
    {
        // Does nothing at zero or below.
        if(_pressure <= 0) return;

        UnityEvent onFinished = new UnityEvent();
        onFinished.AddListener(TurnOffEmergencyValve);
        // Flares the emergency visuals to the current pressure and passes a finish event that
        // calls TurnOffEmergencyValve to fade them.
        _emergencyVisualsController.SetVisualParameter("Intensity", _pressure, 1, onFinished);

        // Drops pressure to zero over half a second; the tween steps still clamp it to
        // _minPressure.
        SetPressure(0, 0.5f);

        _pressureController.BackToStartPosition();
    }

    private void TurnOffEmergencyValve()
    {
        _emergencyVisualsController.SetVisualParameter("Intensity", 0, 5);
    }
    #endregion

    /// <summary>
    /// Resets everything Process scores on, so the next loaded chocolate starts from zero progress
    /// and Normal hardness.
    /// </summary>
    private void ClearChocolateTank()
    {
        _chocolate = null;
        _hardness = Hardness.Normal;
        _hardnessPoints.ClearAll();
        _processProgress = 0;
    }
}
