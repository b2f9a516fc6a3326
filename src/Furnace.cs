/*
 * Runs a fuel-burning furnace: fuel added through the machine-ingredient API is queued, and a
 * timed loop burns the front item until the furnace stops being operational, the queue empties or
 * a full ash pit halts it. TurnOn starts two coroutines, the burn loop and a per-minute work
 * counter. TurnOff stops them, and _burnFuelCoroutine being non-null is what marks the loop as
 * running. Every change to the queue goes through UpdateCurrentFuelAmount, which keeps Amount and
 * the barometer in line with it. When the air-flow/ash-pit upgrade is unlocked, the ash pit's fill
 * and the air-flow controller change both the burn interval and the energy reported to the power
 * manager. CollectData and Initialize save and rebuild the queue, the minute counter and the
 * working state.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Furnace : MachineTriggerable, IPlayAudio
{
    private const string LOG_NOTIFICATION = "[Notification] ";
    [SerializeField]
    private DoorInfo _furnaceDoor;
    [SerializeField]
    private Unlockable _airFlowAndAshPitUpgrade;
    [SerializeField]
    private MachineElementController _airFlowController;
    [SerializeField]
    private FurnaceAshPit _ashPit;
    /// <summary>
    /// Amount of fuel removed from the front queued item on each burn tick.
    /// </summary>
    [SerializeField]
    private int _fuelConsumption = 2;
    [SerializeField]
    private int _maxEnergyOutput = 20;
    [SerializeField]
    private float _maxEnergyToDisplay = 10f;
    /// <summary>
    /// Maps the air-flow controller value to a multiplier on the burn interval; with the default
    /// keys, 0 gives 1 and 1 gives 0.5, so full air flow halves the wait between ticks.
    /// </summary>
    [SerializeField]
    private AnimationCurve _airFlowCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, .5f));

    [SerializeField]
    private AudioPlayer _audioPlayerWorkingMachine;
    [SerializeField]
    private AudioSource _audioSourceWorkingMachine;
    [SerializeField]
    private AudioStorage _audioStorageWorkingMachine;
    [SerializeField]
    private AudioPlayer _audioPlayerAddingFuel;
    [SerializeField]
    private AudioSource _audioSourceAddingFuel;
    [SerializeField]
    private AudioStorage _audioStorageAddingFuel;
    [SerializeField]
    private AudioPlayer _audioPlayerAddingFuelNoFire;
    [SerializeField]
    private AudioSource _audioSourceAddingFuelNoFire;
    [SerializeField]
    private AudioStorage _audioStorageAddingFuelNoFire;
    [SerializeField]
    private MaterialIntensityController _materialIntensityController;
    [SerializeField]
    private AnimatorIntensityController _animatorIntensityController;
    [SerializeField]
    private AnimationCurve _visualsCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    [SerializeField]
    private BarometerController _barometerController;

    [Header("Action Stats")]
    [SerializeField]
    private ActionStat _addFuelStat;
    [SerializeField]
    private ActionStat _minutesWorkStat;

    /// <summary>
    /// Queued fuels in the order they were added; only the front item burns, and the sum of all
    /// their amounts is the furnace's Amount.
    /// </summary>
    private Queue<IngredientFuel> _fuelQueue = new Queue<IngredientFuel>();

    /// <summary>
    /// Non-null while a burn loop is running; TurnOn refuses to start a second loop and TurnOff
    /// only stops coroutines when this is set.
    /// </summary>
    private Coroutine _burnFuelCoroutine;
    private Coroutine _minutesWorkCoroutine;
    /// <summary>
    /// Total minutes worked; it is saved and restored, so the count carries over across saves.
    /// </summary>
    private int _minutesWork;

    // Properties

    public float Intensity => IsWorking.Value ? Utilities.GetValueFromPercentageClamped(1f, Utilities.GetPercentageOf(GetAverageEnergyOutput(), _maxEnergyOutput), 0f, 1f) : 0f;

    /// <summary>
    /// True only when a door is assigned, its settings list is non-empty and every door in it is
    /// opened; a missing door or an empty list gives false.
    /// </summary>
    public bool AreDoorOpen
    {
        get
        {
            if (_furnaceDoor == null)
            {
                return false;
            } 

            if (_furnaceDoor.DoorsSettings != null && _furnaceDoor.DoorsSettings.Count > 0)
            {
                return _furnaceDoor.DoorsSettings.All(door => door.Opened);
            }

            return false;
        }
    }

    // Methods


    public void Start()
    {
        UpdateCurrentFuelAmount();

        if (_materialIntensityController != null)
        {
            _materialIntensityController.UpdateIntensity(Intensity);
        }

        if (_animatorIntensityController != null)
        {
            _animatorIntensityController.UpdateIntensity(Intensity);
        }
        // Off (intensity 0) passes 0; otherwise it passes the inverse, so intensity 0.3 gives 0.7.
        UpdateSteamFartGenerator(Mathf.Abs(Intensity == 0 ? Intensity : 1f - Intensity));
    }

    /// <summary>
    /// Returns true when the fuel would not fit, so it is the negation of the capacity check, and
    /// that check's warning notification is sent as a side effect.
    /// </summary>
    public override bool CheckIngredientInMachine(Ingredient ingredient, ServiceLocator caller = null)
    {
        if (ingredient == null)
        {
            return false;
        }

        IngredientFuel fuel = ingredient as IngredientFuel;

        if (fuel == null)
        {
            return false;
        }

        return !CheckIfFuelCanBeAdded(fuel);
    }

    public override bool UseIngredientOnMachine(Ingredient ingredient, ServiceLocator caller = null)
    {
        if (ingredient == null)
        {
            return false;
        }

        IngredientFuel fuel = ingredient as IngredientFuel;

        if (fuel == null)
        {
            return false;
        }

        return TryAddFuel(fuel);
    }

    private bool TryAddFuel(IngredientFuel fuel)
    {
        if (fuel == null)
        {
            return false;
        }

        if (!CheckIfFuelCanBeAdded(fuel))
        {
            return false;
        }

        AddFuel(fuel);

        return true;
    }


    /// <summary>
    /// Fuel fits when the new total stays at or under the maximum: Amount 8, max 10 and fuel amount
    /// 2 gives 10, which fits; fuel amount 3 gives 11, which is refused with a warning.
    /// </summary>
    private bool CheckIfFuelCanBeAdded(IngredientFuel fuel)
    {
        bool canBeAdded = Amount.Value + fuel.IngredientParameters.Amount.Value <= Amount.Max;

        if (canBeAdded == false)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.NotEnoughSpaceInFurnace, NotificationType.Warning);
            Logger?.Log(LogType.Log, LOG_NOTIFICATION + "Not enough space in the furnace");
        }

        return canBeAdded;
    }

    /// <summary>
    /// Picks the burning or the no-fire sound by the current working state, then enqueues the fuel
    /// and recomputes Amount before the stat and the translated notification go out.
    /// </summary>
    private void AddFuel(IngredientFuel fuel)
    {
        if (IsWorking)
        {
            ((IPlayAudio)this).PlayOneShot(_audioPlayerAddingFuel, _audioSourceAddingFuel, _audioStorageAddingFuel.GetRandomAudioEventVariant());
        }
        else
        {
            ((IPlayAudio)this).PlayOneShot(_audioPlayerAddingFuelNoFire, _audioSourceAddingFuelNoFire, _audioStorageAddingFuelNoFire.GetRandomAudioEventVariant());
        }
        _fuelQueue.Enqueue(fuel);
        UpdateCurrentFuelAmount();
        ApplyStat(_addFuelStat);

        var itemNameParameter = new TranslationParameter(TranslationKeys.ItemKey, TranslationKeys.GetTranslation(TranslationKeys.IngredientsTypePrefix, fuel.Type.ToString()));
        _notificationsSystem.SendSideNotification(TranslationKeys.Translate(TranslationKeys.FuelAddedToFurnace, itemNameParameter), NotificationType.Information);
        Logger?.Log(LogType.Log, LOG_NOTIFICATION + "The fuel added to furnace");
    }
    public override void TryToTurnOn()
    {
        if (IsWorking)
        {
            return;
        }
        TurnOn();
    }

    private void ControlVisuals(bool isOn)
    {
        if (_workVFXPlayer == null)
        {
            return;
        }

        // When on, evaluates _visualsCurve at the fill fraction (Amount over Max, clamped to
        // 0..1); when off, sends 0.
        _workVFXPlayer.SetParameter(isOn ? _visualsCurve.Evaluate(Utilities.GetValueFromPercentageClamped(1f, Utilities.GetPercentageOf(Amount.Value, Amount.Max), 0f, 1f)) : 0f);
    }

    /// <summary>
    /// Refuses when there is no fuel or a burn loop already exists, and also when the base turn-on
    /// fails; only after all of these checks pass are both coroutines started.
    /// </summary>
    protected override bool TurnOn(bool checkPower = true, bool startWork = true, bool updateSteamEffect = false)
    {
        if (Amount.Value <= 0 || _burnFuelCoroutine != null)
        {
            return false;
        }

        if (!base.TurnOn(checkPower, startWork, updateSteamEffect))
        {
            return false;
        }

        _notificationsSystem.SendSideNotification(TranslationKeys.FurnaceStarted, NotificationType.Information);
        ((IPlayAudio)this).PlayAudio(_audioPlayerWorkingMachine, _audioSourceWorkingMachine, _audioStorageWorkingMachine, Utilities.GetPercentageOf(Amount.Value, Amount.Max) / 100f);
        _burnFuelCoroutine = StartCoroutine(BurnFuel());
        _minutesWorkCoroutine = StartCoroutine(MinutesWork());

        if (_materialIntensityController != null)
        {
            _materialIntensityController.UpdateIntensity(Intensity);
        }

        if (_animatorIntensityController != null)
        {
            _animatorIntensityController.UpdateIntensity(Intensity);
        }
        UpdateSteamFartGenerator(Mathf.Abs(Intensity == 0 ? Intensity : 1f - Intensity));

        Logger?.Log(LogType.Log, "The furnace is start working");

        return true;
    }

    /// <summary>
    /// Every 60 seconds of coroutine time it increments the cumulative counter and reports the new
    /// total to the stat, so the first report carries 1.
    /// </summary>
    private IEnumerator MinutesWork()
    {
        while (true)
        {
            yield return new WaitForSeconds(60f);
            _minutesWork++;
            var minutesWorkParameters = new IntActionStatData(_minutesWork);
            ApplyStat(_minutesWorkStat, minutesWorkParameters);
        }
    }

    private IEnumerator BurnFuel()
    {
        // These early exits leave the loop without calling TurnOff.
        if (_powerManager == null)
        {
            yield break;
        }

        if (_fuelQueue.Count <= 0)
        {
            yield break;
        }

        // Holds the front item so it can be burned across several ticks; it is replaced only after
        // that item reports it has run out.
        IngredientFuel nextFuel = _fuelQueue.Peek();

        Logger?.Log(LogType.Log, "The furnace started burning fuel");

        while (IsOperational())
        {
            ControlVisuals(true);

            float averageEnergyOutput = GetAverageEnergyOutput();
            _powerManager.UpdatePower(averageEnergyOutput, _maxEnergyOutput);
            UpdateBarometer();
            if (_materialIntensityController != null)
            {
                _materialIntensityController.UpdateIntensity(Intensity);
            }

            if (_animatorIntensityController != null)
            {
                _animatorIntensityController.UpdateIntensity(Intensity);
            }
            UpdateSteamFartGenerator(Mathf.Abs(Intensity == 0 ? Intensity : 1f - Intensity));

            // The tick length is the power manager's consumption rate times the air-flow curve
            // value; for example, rate 4 with the curve at 0.5 gives a 2-second wait.
            yield return new WaitForSeconds(_powerManager.ConsumptionRate * GetAirFlowModifier());

            // The fuel's combustion waste comes back through the out value and becomes the ash
            // added; fuel that was already spent yields none.
            bool fuelRunnedOut = nextFuel.TryRemoveFuel(_fuelConsumption, out int combustionWaste);

            if (_ashPit != null && _airFlowAndAshPitUpgrade != null && _airFlowAndAshPitUpgrade.IsUnlocked)
            {
                _ashPit.AddAsh(combustionWaste, out bool isFull);

                // The isFull flag reports the pit state from before this tick's ash was added, so
                // the loop stops on the tick after the pit fills.
                if (isFull)
                {
                    break;
                }
            }

            UpdateCurrentFuelAmount();
            ((IPlayAudio)this).PlayAudio(_audioPlayerWorkingMachine, _audioSourceWorkingMachine, _audioStorageWorkingMachine, Utilities.GetPercentageOf(Amount.Value, Amount.Max) / 100f);

            // The front item is dequeued only once it has run out; an empty queue ends the loop,
            // and otherwise the next item starts burning on the following tick.
            if (fuelRunnedOut)
            {
                _fuelQueue.Dequeue();

                if (_fuelQueue.Count <= 0)
                {
                    break;
                }
                nextFuel = _fuelQueue.Peek();
            }
        }

        // Cleanup runs on every way out of the loop: the barometer is refreshed, the furnace turns
        // off, and the out-of-fuel warning is sent only if no fuel remains.
        UpdateBarometer();
        TurnOff();

        if (Amount.Value <= 0)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.FurnaceOutOfFuel, NotificationType.Warning);
            Logger?.Log(LogType.Log, LOG_NOTIFICATION + "The furnace out of fuel");
        }

        ((IPlayAudio)this).StopAudio(_audioPlayerWorkingMachine, _audioSourceWorkingMachine);
    }

    protected override void TurnOff()
    {
        ControlVisuals(false);

        base.TurnOff();

        // GetAverageEnergyOutput returns 0 whenever IsWorking is false, so if the base turn-off
        // has cleared it, the power manager is sent zero output.
        if (_powerManager != null)
        {
            _powerManager.UpdatePower(GetAverageEnergyOutput(), _maxEnergyOutput);
        }

        // Coroutines are stopped and cleared only when a burn loop exists, which keeps repeated
        // TurnOff calls harmless.
        if (_burnFuelCoroutine == null)
        {
            return;
        }

        StopCoroutine(_burnFuelCoroutine);
        _burnFuelCoroutine = null;
        StopCoroutine(_minutesWorkCoroutine);
        _minutesWorkCoroutine = null;

        if (_materialIntensityController != null)
        {
            _materialIntensityController.UpdateIntensity(Intensity);
        }

        if (_animatorIntensityController != null)
        {
            _animatorIntensityController.UpdateIntensity(Intensity);
        }
        Logger?.Log(LogType.Log, "The furnace is stop working");
    }

    /// <summary>
    /// Averages EnergyOutput over every queued fuel. With the upgrade unlocked it subtracts the ash
    /// fill share and then adds the reversed air-flow share. For example, an average of 10 with a
    /// 25% full pit gives 7.5, and air flow 1 on the default curve adds 0.5 × 7.5, for 11.25.
    /// Without the upgrade the modifier is 0 and the average passes through unchanged.
    /// </summary>
    private float GetAverageEnergyOutput()
    {
        if (IsWorking == false)
        {
            return 0f;
        }

        float energyOutput = _fuelQueue.Count > 0 ? _fuelQueue.Average(fuel => fuel.EnergyOutput) : 0;
        float airFlowModifier = 0f;

        if (_ashPit != null && _airFlowAndAshPitUpgrade != null && _airFlowAndAshPitUpgrade.IsUnlocked)
        {
            energyOutput -= energyOutput * _ashPit.FillPercentage;
            airFlowModifier = GetAirFlowModifier(true);
        }

        return energyOutput + energyOutput * airFlowModifier;
    }

    private void UpdateCurrentFuelAmount()
    {
        // Sums every queued fuel's amount and clamps the result to 0..Max; an empty queue gives 0.
        Amount.Value = _fuelQueue != null && _fuelQueue.Count > 0 ? Mathf.Clamp(_fuelQueue.Sum(fuel => fuel.IngredientParameters.Amount.Value), 0, Amount.Max) : 0;
        UpdateBarometer();
    }

    private void UpdateBarometer()
    {
        // Scales the fill fraction onto 0.._maxEnergyToDisplay, so the barometer shows fuel level
        // rather than power.
        _barometerController.SetValue(Utilities.GetValueFromPercentageClamped(_maxEnergyToDisplay, Utilities.GetPercentageOf(Amount.Value, Amount.Max), 0f, _maxEnergyToDisplay), _maxEnergyToDisplay);
    }

    public FurnaceSaveData CollectData(FurnaceSaveData data)
    {
        // Appends entries in queue order, front first, so Initialize re-enqueues them in the same
        // burn order.
        foreach (var item in _fuelQueue)
        {
            data.Fuel.Add(item.CollectSaveData());
        }

        data.FurnaceMinutesWork = _minutesWork;
        data.IsWorking = IsWorking;

        return data;
    }

    /// <summary>
    /// Returns a neutral 1 when the controller or upgrade is missing or locked; otherwise it
    /// returns the curve value, or 1 minus the curve value when reverse is set.
    /// </summary>
    private float GetAirFlowModifier(bool reverse = false)
    {
        if (_airFlowController == null)
        {
            return 1f;
        }

        if (_airFlowAndAshPitUpgrade == null)
        {
            return 1f;
        }

        if (_airFlowAndAshPitUpgrade.IsUnlocked == false)
        {
            return 1f;
        }

        if (reverse == false)
        {
            return _airFlowCurve.Evaluate(_airFlowController.Value);
        }
        else
        {
            return 1f - _airFlowCurve.Evaluate(_airFlowController.Value);
        }
    }

    public void Initialize(FurnaceSaveData save)
    {
        if (save == null)
        {
            return;
        }

        foreach (IngredientFuelSaveData item in save.Fuel)
        {
            // Each saved fuel is rebuilt as a component, initialized from its saved parameters and
            // enqueued.
            IngredientFuel fuel = gameObject.AddComponent<IngredientFuel>();
            fuel.InitializeFuel(item.IngredientSaveData.ConvertToIngredientParameters(), item.CaloricAmount, item.CaloricModifier, item.CombustionWaste, item.EnergyOutput);

            _fuelQueue.Enqueue(fuel);
            Destroy(fuel);
        }

        // The queue must be rebuilt and Amount recomputed before the turn-on below, because TurnOn
        // refuses when Amount is 0.
        UpdateCurrentFuelAmount();
        _minutesWork = save.FurnaceMinutesWork;

        if (save.IsWorking)
        {
            TryToTurnOn();
        }
    }

    
}
