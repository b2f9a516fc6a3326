/*
 * Runs a chocolate-forming press. The hatch valve calls OpenCloseMachine and the start lever calls
 * OnTurningMachine; these animate the hatch and start or stop the machine. Starting needs power,
 * an unlocked form set, a closed hatch and a selected shape layout. The Work coroutine then
 * initializes each press form and advances progress, checking power and the hatch on every tick.
 * Once progress reaches its target, it keeps rolling a shrinking fail chance until the machine is
 * switched off, and then Transform finishes the forms and clears the ingredients. Shape state
 * comes from the selection window, from upgrades and from save data, and save data is applied one
 * frame late.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public class Press : MachineTriggerable,  ITransformable, IPlayAudio
{
    /// <summary>
    /// Open and closed are two separate thresholds. A hatch value between them, such as 0.2 with
    /// the defaults, is neither: TurnOn rejects it because it is not closed, and
    /// CanBeInteractedWith rejects it because it is not open.
    /// </summary>
    [SerializeField] 
    [Range(.001f, 1f)]
    [Tooltip("Min value to consider the Press \"Hatch\" as \"Open\"")]
    private float _minValueToOpenHatch = .35f;
    [SerializeField]
    [Range(.001f, 1f)]
    [Tooltip("Min value to consider the Press \"Hatch\" as \"Closed\"")]
    private float _minValueToCloseHatch = .02f;

    /// <summary>
    /// Invoked only at the end of Transform, after every form has transformed and the ingredients
    /// are cleared.
    /// </summary>
    [SerializeField] private UnityEvent OnEndedWorking;

    [SerializeField] private ActionStat _pourChocolateStat;
    [SerializeField] private ActionStat _openPressStat;
    [SerializeField] private ActionStat _selectShapeStat;
    [SerializeField] private ActionStat _madeChocolateStat;
    
    [SerializeField] private Animator _animator;
    /// <summary>
    /// OpenCloseMachine plays this state with the hatch value as normalized time, so the animation
    /// pose follows the valve position instead of playing through.
    /// </summary>
    [SerializeField] private string _hatchOpenAnimation;

    [SerializeField] private PressSelectShapeUI _pressSelectShapeUI;

    [SerializeField] private ValveController _hatchController;
    [SerializeField] private LeverController _turnMachineLeverController;

    /// <summary>
    /// An empty list passes the All check in IsFormingPressFillingSpotUnlocked, so the result then
    /// depends only on the progression unlock.
    /// </summary>
    [SerializeField] private List<FormingPressFillingSpot> _formingPressFillingSpots;
    [SerializeField] private FormingPressFillingSpot _bigFormingPressFillingSpot;
    /// <summary>
    /// List order matters: TryGetUnlockedForm and TrySetChocolateShape both take the first entry
    /// whose IsUnlocked is true.
    /// </summary>
    [SerializeField] private List<UnlockableFormShape> _unlockableShapes;

    [SerializeField] private UnlockType _formingPressFillingSpotsType = UnlockType.FormingPressFillingSpots;
    [SerializeField] private UnlockType _bigFormingPressFillingSpotsType = UnlockType.BigFormingPressFillingSpots;
    #region Audio
    
    [SerializeField] private AudioPlayer _audioPlayerEngine;
    [SerializeField] private AudioSource _audioSourceEngine;
    [SerializeField] private AudioStorage _audioStorageEngine;
    
    [SerializeField] private AudioPlayer _audioPlayerWorkingMachine;
    [SerializeField] private AudioSource _audioSourceWorkingMachine;
    [SerializeField] private AudioStorage _audioStorageWorkingMachine;
    
    [SerializeField] private AudioPlayer _audioPlayerSteamWork;
    [SerializeField] private AudioSource _audioSourceSteamWork;
    [SerializeField] private AudioStorage _audioStorageSteamWork;
    
    [SerializeField] private AudioPlayer _audioPlayerClosedCover;
    [SerializeField] private AudioSource _audioSourceClosedCover;
    [SerializeField] private AudioStorage _audioStorageClosedCover;
    
    [SerializeField] private AudioPlayer _audioPlayerSetChocolateShape;
    [SerializeField] private AudioSource _audioSourceSetChocolateShape;
    [SerializeField] private AudioStorage _audioStorageSetChocolateShape;

    #endregion

    [SerializeField] private bool _debugWorkTime;

    public bool IsFormingPressFillingSpotUnlocked {
        get { return _formingPressFillingSpots != null 
                 && _formingPressFillingSpots.All(obj => obj.isActiveAndEnabled) 
                 && _progressionManager != null 
                 && _progressionManager.IsUnlocked(_formingPressFillingSpotsType); }
    }
    public bool IsBigFormingPressFillingSpotUnlocked { get {
        return  _bigFormingPressFillingSpot != null 
                && _bigFormingPressFillingSpot.isActiveAndEnabled 
                && _progressionManager != null 
                && _progressionManager.IsUnlocked(_bigFormingPressFillingSpotsType); } }
    /// <summary>
    /// True when at least one shape is both unlocked in progression and active in the scene.
    /// Transform, IsShapeUnlocked, TryGetUnlockedForm and CanBeInteractedWith use this as their
    /// gate.
    /// </summary>
    public bool IsAnyShapeUnlocked { get {
        return _unlockableShapes != null 
               && _unlockableShapes.Count > 0 
               && _progressionManager != null
               && _unlockableShapes.Any(shape => _progressionManager.IsUnlocked(shape.UnlockType) && shape.isActiveAndEnabled); } }

    /// <summary>
    /// Returns true as soon as there is at least one ingredient that is not Waste. A null list, an
    /// empty list or an all-waste list returns false.
    /// </summary>
    public bool CanBeTransformed
    {
        get
        {
            if (IngredientsParameters == null || IngredientsParameters.Count == 0)
                return false;
            if (IngredientsParameters.All(ingredient => ingredient.UseType == IngredientUseType.Waste))
                return false;
            return true;
        }

        set
        {
            _canBeTransformed = value;
        }
    }

    /// <summary>
    /// When there is no unlocked form, or the form has no press forms, this returns false, so "no
    /// forms" never counts as empty.
    /// </summary>
    public bool AreFormsEmpty
    {
        get
        {
            if (TryGetUnlockedForm(out var unlockableFormShape))
            {
                if (unlockableFormShape.PressForms != null && unlockableFormShape.PressForms.Count > 0)
                {
                    return unlockableFormShape.PressForms.All(pressForm => pressForm.IsEmpty);
                }
            }

            return false;
        }
    }

    private bool IsHatchOpen => _hatchController.Value.Value >= _minValueToOpenHatch;


    private bool IsHatchClosed => _hatchController.Value.Value <= _minValueToCloseHatch;
    public ObservableList<IngredientParameters> IngredientsParameters { get; set; }
    /// <summary>
    /// Opens the shape selection window and blocks the player. Its UnblockPlayer method is handed
    /// to the window as the close callback.
    /// </summary>
    private BlockingWindowOpener<PressSelectShapeUI> _windowOpener = new();
    public ShowAdditionalInfo AdditionalInfo { get; set; }

    public BaseShape ChocolateShape { get; private set; }

    /// <summary>
    /// Set back to true when the lever drops to exactly 0 while the press is working, and after
    /// TurnOn sends its notification.
    /// </summary>
    private bool _canStart = true;

    /// <summary>
    /// The selected layout. TurnOn and Work refuse to run while it is null. TrySetChocolateShape
    /// clears it when the base shape changes, so a layout chosen for the old shape is not reused.
    /// </summary>
    private ShapeLayoutSaveInfo _shape;
    /// <summary>
    /// Kept so that TurnOn can stop a running Work loop before it starts another one on the same
    /// progress values.
    /// </summary>
    private Coroutine _makeChocolateCoroutine;
    private bool _canBeTransformed;
    /// <summary>
    /// Makes the close sound play once per closing. It turns false whenever the hatch is not closed
    /// and turns true after the sound plays at a value of exactly 0.
    /// </summary>
    private bool _closed = true;
    private int _madeChocolates;

    /// <summary>
    /// Example: the hatch moves from 0.5 to 0. At 0.5, _closed becomes false. At 0, the sound plays
    /// and _closed becomes true, and later calls at 0 stay silent. The sound check runs before the
    /// reset, and a value such as 0.01 counts as closed but plays no sound. The open stat is
    /// applied on every call above .35, not once per opening.
    /// </summary>
    public void OpenCloseMachine()
    {
        _animator.Play(_hatchOpenAnimation, 0, _hatchController.Value);
        if (_hatchController.Value > .35f)
        {
            ApplyStat(_openPressStat, null);
        }

        if (_hatchController.Value.Value == 0 && _closed == false)
        {
            ((IPlayAudio)this).PlayOneShotWithAudioSourceSetting(_audioPlayerClosedCover, _audioSourceClosedCover, _audioStorageClosedCover.GetRandomAudioEventVariant());
            _closed = true;
        }
        
        if(IsHatchClosed == false)
            _closed = false;
    }

    /// <summary>
    /// The threshold is 0.9. Raising the lever to 0.95 while stopped starts the press, and dropping
    /// it to 0.5 while working stops it. Values below 0.9 while stopped do nothing.
    /// </summary>
    public void OnTurningMachine()
    {
        if (_turnMachineLeverController.Value >= 0.9f && IsWorking == false)
        {
            TurnOn();
        }
        else if (_turnMachineLeverController.Value < 0.9f && IsWorking == true)
        {
            TurnOff();
            if (_turnMachineLeverController.Value == 0) _canStart = true;
        }
    }

    /// <summary>
    /// Newly unlocked forms may change which form set comes first, so the chocolate shape is
    /// checked again after the base refresh.
    /// </summary>
    public override void RefreshAfterUpgrade()
    {
        base.RefreshAfterUpgrade();
        TrySetChocolateShape();
    }

    /// <summary>
    /// The stop notification depends on IsWorking, which is read before base.TurnOff runs. The
    /// lever is always forced back, and the audio fades in stages through StopAudio.
    /// </summary>
    protected override void TurnOff()
    {
        if(IsWorking == true)
            _notificationsSystem.SendSideNotification(TranslationKeys.ThePressStopWorking, NotificationType.Information);
        base.TurnOff();
        _animator.SetBool("Work", false);
        _turnMachineLeverController.Emergency();
        StartCoroutine(StopAudio());
        Logger?.Log(LogType.Log, "Press", this,
            $"Press is stop working");
    }

    /// <summary>
    /// The base is called with startWork false, and this method starts its own Work coroutine. The
    /// checks run in this order: power, forms, closed hatch, then shape. Each failure forces the
    /// lever back, stops the machine and returns false. A power failure is only logged, while the
    /// other failures also notify the player.
    /// </summary>
    protected override bool TurnOn(bool checkPower = true, bool startWork = true, bool updateSteamEffect = true)
    {
        if (!base.TurnOn(checkPower, false,updateSteamEffect))
        {
            _turnMachineLeverController.Emergency();
            TurnOff();
            Logger?.Log(LogType.Log, "Press", this,
                $"No power for {transform.name}");
            return false;
        }

        if (!TryGetUnlockedForm(out var unlockedFormShape) || unlockedFormShape.PressForms == null || unlockedFormShape.PressForms.Count <= 0)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.PressNoFormsAvailable, NotificationType.Warning);
            _turnMachineLeverController.Emergency();
            TurnOff();
            Logger?.Log(LogType.Log, "Press", this,
                $"No forms unlocked");
            return false;
        }

        if (!IsHatchClosed)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.PressCloseHatch, NotificationType.Warning);
            _turnMachineLeverController.Emergency();
            TurnOff();
            Logger?.Log(LogType.Log, "Press", this,
                $"Hatch is open");
            return false;
        }

        if (_shape == null)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.NoShapeSelected, NotificationType.Warning);
            _turnMachineLeverController.Emergency();
            TurnOff();
            Logger?.Log(LogType.Log, "Press", this,
                $"Shape of chocolate is not selected");
            return false;
        }

        if (!_canStart)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.ThePressStartedWorking, NotificationType.Information);
            _canStart = true;
        }

        // Without this, two Work loops could run at once and both advance Progress and subtract
        // Amount.
        if (_makeChocolateCoroutine != null)
        {
            StopCoroutine(_makeChocolateCoroutine);
        }

        _animator.SetBool("Work", true);

        _makeChocolateCoroutine = StartCoroutine(Work());
        Logger?.Log(LogType.Log, "Press", this,
            $"Press is start working");
        return true;
    }

    /// <summary>
    /// If any precondition fails again here, the coroutine exits quietly without calling TurnOff.
    /// </summary>
    protected override IEnumerator Work()
    {
        if (_powerManager == null)
            yield break;

        if (!TryGetUnlockedForm(out var unlockedFormShape))
            yield break;

        if (unlockedFormShape.PressForms == null || unlockedFormShape.PressForms.Count <= 0)
            yield break;

        if (_shape == null)
            yield break;


        Progress.Value = 0;
        foreach (PressForm pressForm in unlockedFormShape.PressForms)
        {
            pressForm.Initialize(this, _shape);
            // Amount drops by 100 for each form, so three press forms subtract 300.
            Amount.Value -= 100;
        }

        IsWorking.Value = true;
        bool shouldFail = false;
        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Start();
        if (_debugWorkTime)
        {
            Debug.Log($"Press work started");
        }

        ((IPlayAudio)this).PlayAudio(_audioPlayerSteamWork, _audioSourceSteamWork, _audioStorageSteamWork);
        StartCoroutine(PlayAudio());
        // The target is recalculated on every pass, so a power-level change during the run moves
        // it. Example: a duration of 10 and a modifier of 1.5 run until Progress reaches 15.
        while (IsWorking == true && Progress.Value < _defaultWorkDuration * _powerLevelModifiers.GetValue(CurrentPowerLevelStatus))
        {
            if (_debugWorkTime)
            {
                Debug.Log($"Press work in progress. Time: {stopwatch.ElapsedMilliseconds}ms, " +
                          $"Power level: {CurrentPowerLevelStatus}, Power level modifier: {_powerLevelModifiers.GetValue(CurrentPowerLevelStatus)}, " +
                          $"Expected work time: {_defaultWorkDuration * _powerLevelModifiers.GetValue(CurrentPowerLevelStatus)}s");
            }

            UpdateProgressVisualization();

            // Power and the hatch are checked after each wait and before UpdateProgress. If either
            // fails, the press stops and exits with no Transform.
            yield return new WaitForSeconds((float)_powerManager.ConsumptionRate);
            if (!CheckAvailablePower())
            {
                _turnMachineLeverController.Emergency();
                TurnOff();
                yield break;
            }

            if (!IsHatchClosed)
            {
                _turnMachineLeverController.Emergency();
                TurnOff();
                yield break;
            }
            
            ((ITransformable)this).UpdateProgress();
        }

        // This is false when the lever stopped the machine before the target was reached. In that
        // case only TurnOff runs, and the forms are not transformed.
        bool processEnded = Progress.Value >= _defaultWorkDuration * _powerLevelModifiers.GetValue(CurrentPowerLevelStatus);
        if (processEnded)
        {
            // After completion the press keeps running until it is turned off. Every
            // _failChanceInterval it rolls once more, until a roll fails.
            ShowMachineShouldBeTurnedOffNotification();
            float chanceToFailModifier = 1f;
            while (IsWorking == true)
            {
                yield return new WaitForSeconds(_failChanceInterval);

                // A power loss ends the wait loop early. Because processEnded is already true,
                // Transform still runs with the current shouldFail.
                if (CheckAvailablePower() == false)
                {
                    _turnMachineLeverController.Emergency();
                    break;
                }

                if (shouldFail == false)
                {
                    // The modifier shrinks geometrically. With _failChanceModifier at 0.1, it goes
                    // 1, 0.9, 0.81, and so on.
                    chanceToFailModifier -= chanceToFailModifier * _failChanceModifier;
                    shouldFail = CheckIfShouldFailDueToPowerLevel(out _, out _, chanceToFailModifier);
                    if (shouldFail)
                    {
                        Debug.LogWarning("Melanger failed due to power level");
                        Logger?.Log(LogType.Log, "Melanger", this,
                            $"Melanger failed due to power level {transform.parent.name}");
                    }
                }
                
            }
        }

        stopwatch.Stop();
        if (_debugWorkTime)
        {
            Debug.Log($"Press work ended. Work time: {stopwatch.ElapsedMilliseconds}ms");
        }

        TurnOff();
        if(processEnded)
            Transform(shouldFail);
    }

    /// <summary>
    /// Every guard returns before any form transforms, so in those cases the ingredients are kept
    /// and OnEndedWorking is not raised.
    /// </summary>
    public void Transform(bool shouldFail = false)
    {
        if (IsAnyShapeUnlocked == false)
            return;

        if (!TryGetUnlockedForm(out var unlockedFormShape))
            return;

        if (unlockedFormShape.PressForms == null || unlockedFormShape.PressForms.Count <= 0)
            return;
        
        foreach (PressForm pressForm in unlockedFormShape.PressForms)
        {
            pressForm.Transform(shouldFail);
        }

        ((ITransformable)this).ClearIngredients();
        OnEndedWorking?.Invoke();
    }

    /// <summary>
    /// A null argument throws at _shape.ShapeName, after _shape has already been assigned.
    /// </summary>
    public void SetShapeInfo(ShapeLayoutSaveInfo saveShapesInfo)
    {
        _shape = saveShapesInfo;
        _notificationsSystem.SendSideNotification((string)TranslationKeys.ThePressChangingShape + " " + _shape.ShapeName, NotificationType.Information);
        Logger?.Log(LogType.Log, "Press", this,
            $"Selected chocolate shape named: {_shape.ShapeName} ({transform.parent.name})");

        ApplyStat(_selectShapeStat, null);
        ((IPlayAudio)this).PlayAudio(_audioPlayerSetChocolateShape, _audioSourceSetChocolateShape, _audioStorageSetChocolateShape, true);
    }

    public override bool CheckIngredientInMachine(Ingredient ingredient, ServiceLocator caller)
    {
        return base.CheckIngredientInMachine(ingredient, null);
    }
    /// <summary>
    /// Starts the working-machine sound, then starts the engine 0.2 seconds later.
    /// </summary>
    private IEnumerator PlayAudio()
    {
        ((IPlayAudio)this).PlayAudio(_audioPlayerWorkingMachine, _audioSourceWorkingMachine, _audioStorageWorkingMachine);
        yield return new WaitForSeconds(.2f);
        ((IPlayAudio)this).PlayAudio(_audioPlayerEngine, _audioSourceEngine, _audioStorageEngine);
    }
    /// <summary>
    /// Stops in reverse order: the engine first, then the working sound 0.5 seconds later. After
    /// another 0.2 seconds, it force-stops both if either source is still playing.
    /// </summary>
    private IEnumerator StopAudio()
    {
        ((IPlayAudio)this).StopAudio(_audioPlayerEngine, _audioSourceEngine);
        yield return new WaitForSeconds(.5f);
        ((IPlayAudio)this).StopAudio(_audioPlayerWorkingMachine, _audioSourceWorkingMachine);
        yield return new WaitForSeconds(.2f);
        if (_audioSourceEngine.isPlaying || _audioSourceWorkingMachine.isPlaying)
        {
            _audioPlayerEngine.StopAudio(_audioSourceEngine);
            _audioPlayerWorkingMachine.StopAudio(_audioSourceWorkingMachine);
        }
    }

    /// <summary>
    /// If the opener returns no window, the method ends without initializing anything. Otherwise
    /// the window gets the unblock callback, this press and the current ChocolateShape.
    /// </summary>
    public void OnShapeSelectorUse()
    {
        if (_windowOpener == null) return;
        _windowOpener.OnOpenWindow(_pressSelectShapeUI, out var pressSelectShapeUI);

        if (pressSelectShapeUI == null)
            return;
        pressSelectShapeUI.InitializeWindow(_windowOpener.UnblockPlayer, this, ChocolateShape);
    }

    /// <summary>
    /// Writes into the passed-in object and returns that same instance.
    /// </summary>
    public PressSaveData CollectData(PressSaveData data)
    {
        data.LayoutSaveInfo = _shape;
        data.MadeChocolates = _madeChocolates;
        data.IsWorking = IsWorking;
        data.ChocolateShape = ChocolateShape;
        return data;
    }

    public void Initialize(PressSaveData save)
    {
        if(save == null)
            return;

        _madeChocolates = save.MadeChocolates;
        // The saved layout is checked here, because DelayLoadShape assigns _shape only after
        // this check. A saved working state restarts only when the save holds a shape.
        if (save.IsWorking == true && save.LayoutSaveInfo != null)
        {
            StartCoroutine(DelayStartMachine(save));
            return;
        }

        // When the machine is not restarting, the saved shape is still applied one frame later, so
        // _shape stays unchanged until then.
        StartCoroutine(DelayLoadShape(save));
    }

    /// <summary>
    /// The first entry whose BaseShape matches decides the result, even if a later entry with the
    /// same shape is unlocked.
    /// </summary>
    public bool IsShapeUnlocked(BaseShape shape)
    {
        if (IsAnyShapeUnlocked == false)
            return false;

        if (_unlockableShapes == null || _unlockableShapes.Count <= 0)
            return false;
        
        var unlockableFormShape = _unlockableShapes.FirstOrDefault(unlockable => unlockable.BaseShape == shape);
        return unlockableFormShape != null && unlockableFormShape.IsUnlocked;
    }

    /// <summary>
    /// form is null whenever this returns false. The chosen entry is the first one whose IsUnlocked
    /// is true, and that check is separate from the IsAnyShapeUnlocked gate.
    /// </summary>
    public bool TryGetUnlockedForm(out UnlockableFormShape form)
    {
        form = null;
        if (IsAnyShapeUnlocked == false)
            return false;
        
        form = _unlockableShapes.FirstOrDefault(unlockable => unlockable.IsUnlocked);
        return form != null;
    }
    
    /// <summary>
    /// This does not check whether the shape is active. When the first unlocked shape changes,
    /// _shape is cleared, so TurnOn fails with NoShapeSelected until the player picks a new layout.
    /// </summary>
    private void TrySetChocolateShape()
    {
        if (_unlockableShapes == null || _unlockableShapes.Count <= 0)
            return;
        
        var unlockableFormShape = _unlockableShapes.FirstOrDefault(unlockable => unlockable.IsUnlocked);
        if (unlockableFormShape == null)
            return;

        if (ChocolateShape == unlockableFormShape.BaseShape)
            return;

        ChocolateShape = unlockableFormShape.BaseShape;
        _shape = null;
    }

    /// <summary>
    /// Returns true only when neither the base checks nor the press checks below added a failure
    /// reason.
    /// </summary>
    public override bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null,
        ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        //Base checks
        base.CanBeInteractedWith(out failureReasons, caller, itemInHand, itemInInteraction);

        //Machine specific checks
        if (IsAnyShapeUnlocked == false)
            failureReasons.Add(FailureReason.PressFormsNotUnlocked);

        if (TryGetUnlockedForm(out var unlockableFormShape) && AreFormsEmpty == false)
            failureReasons.Add(FailureReason.PressFormsNotEmpty);

        if (IsHatchOpen == false)
            failureReasons.Add(FailureReason.IsClosed);

        return failureReasons.Count == 0;
    }

    /// <summary>
    /// Waiting for DelayLoadShape to finish makes sure _shape is set before TurnOn checks it.
    /// </summary>
    IEnumerator DelayStartMachine(PressSaveData save)
    {
        yield return StartCoroutine(DelayLoadShape(save));

        TurnOn();
    }

    /// <summary>
    /// Both assignments are deferred to the end of the current frame.
    /// </summary>
    IEnumerator DelayLoadShape(PressSaveData save)
    {
        yield return new WaitForEndOfFrame();
        ChocolateShape = save.ChocolateShape;
        _shape = save.LayoutSaveInfo;
    }

    /// <summary>
    /// The running count is saved by CollectData. Example: a count of 5 becomes 6, and 6 is sent
    /// with the stat.
    /// </summary>
    public void SetAchievementStat()
    {
        _madeChocolates++;
        IntActionStatData statData = new IntActionStatData(_madeChocolates);
        ApplyStat(_madeChocolateStat, statData);
    }

    /// <summary>
    /// Adds one row for each possible upgrade that resolves to an unlocked form shape. It always
    /// ends with a current-design row: the shape name in the default color, or the no-shape text in
    /// the error color.
    /// </summary>
    public override List<AdditionalInfoFieldContent> GetInfo()
    {
        List<AdditionalInfoFieldContent> additionalInfo = base.GetInfo();
        if (_progressionManager != null && _possibleUpgrades != null && _possibleUpgrades.Count > 0)
        {
            foreach (var possibleUpgrade in _possibleUpgrades)
            {
                if (_progressionManager.TryGetUnlockable(possibleUpgrade, out var unlockable))
                {
                    if (unlockable is UnlockableFormShape)
                    {
                        var formShapeLabel = TranslationKeys.GetTranslation(TranslationKeys.UnlocksPrefix,possibleUpgrade.ToString());
                        var modValueText = TranslationKeys.GetTranslation(TranslationKeys.GeneralPrefix, _progressionManager.IsUnlocked(possibleUpgrade) ? "Installed" : "Missing");
                        var valueColor = _progressionManager.IsUnlocked(possibleUpgrade) ? _successColor : _errorColor;
                        var formShapeInfo = new AdditionalInfoFieldContent(formShapeLabel, modValueText,
                            valueColor: valueColor);

                        if (_progressionManager.IsUnlocked(possibleUpgrade))
                        {
                            additionalInfo.Add(formShapeInfo);
                        }

                    }
            
                }
            }
        }
        
        
        var shapeLabel = TranslationKeys.Translate(TranslationKeys.CurrentDesign);
        var modValue = _shape != null ? _shape.ShapeName : TranslationKeys.Translate(TranslationKeys.NoShapeSelected);
        
        var shapeInfo = new AdditionalInfoFieldContent(shapeLabel, modValue,
            valueColor: _shape != null ? _defaultColor : _errorColor);
        additionalInfo.Add(shapeInfo);
        return additionalInfo;
    }
}
