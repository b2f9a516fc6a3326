/*
 * Runs an icing machine that is started by a lever and coats every final product on its icing
 * areas with icing from an attached container. When the lever value reaches its top, TurnOn checks
 * power, the container and its contents, the products and the nozzle, and it stops at the first
 * check that fails. If every check passes, it starts the sound, the animation and the particles,
 * then launches the IcingProcess coroutine. That coroutine spins the areas and moves icing one
 * tick at a time until the whole run amount is spent, then refreshes quality, records a stat and
 * calls TurnOff. Attach and detach events from the container target close or open the claws
 * through DOTween sequences. Save data carries the icing count and the working flag, and
 * Initialize restarts a saved running machine one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using System;
using UnityEngine.Rendering;

public class IcingMachine : Machine
{
    [ServiceLocatorComponent(true, false)] DesignerManager _designerManager;

    [SerializeField] UnityEvent OnEndedWorking;

    [SerializeField] private ActionStat _icingStat;
    [SerializeField] private ActionStat _icingStatAchievement;

    [Space]
    [SerializeField] private PackingMachineSelectUI _selectUI;
    [SerializeField] private IcingContainerDropTarget _icingContainerDropTarget;
    /// <summary>
    /// Icing each product receives per run, so a run needs this value times the number of areas
    /// holding a product.
    /// </summary>
    [SerializeField] private int _icingPortionSize = 10;
    /// <summary>
    /// Seconds between transfer ticks in IcingProcess.
    /// </summary>
    [SerializeField] private float _icingInterval = 0.5f;
    [SerializeField] private float _duration;

    /// <summary>
    /// How far below the lever's maximum still counts as fully pulled in TurnMachine.
    /// </summary>
    [SerializeField, Range(0.05f, 0.85f)] private float _turnMachineLeverMargin = 0.1f;
    private BlockingWindowOpener<PackingMachineSelectUI> _windowOpener = new BlockingWindowOpener<PackingMachineSelectUI>();

    [Header("LEVER CONROLLER")]
    [SerializeField] private LeverController _leverController;
    private bool _canStart = true;

    [Header("Animator")]
    [SerializeField] private Animator _animatorActiveWork;
    [SerializeField] private string _startWorkAnimation;
    [SerializeField] private string _stopWorkAnimation;
    [SerializeField] private string _activeAnimation;
    [SerializeField] VisualsController _clawsVisualsController;

    [Header("Audio")]
    [SerializeField] AudioPlayer _audioPlayerMachine;
    [SerializeField] AudioSource _audioSourceWorkingMachine;
    [SerializeField] AudioStorage _audioStorageWorkingMachine;
    [SerializeField] AudioSource _audioSourceWorkingTopping;
    [SerializeField] AudioStorage _audioStorageWorkingTopping;

    [SerializeField] AudioPlayer _audioPlayerClaws;
    [SerializeField] AudioSource _audioSourceOpenClaws;
    [SerializeField] AudioStorage _audioStorageOpenClaws;
    [SerializeField] AudioSource _audioSourceCloseClaws;
    [SerializeField] AudioStorage _audioStorageCloseClaws;
    [SerializeField] float _minOpenDuration = 0.75f;
    [SerializeField] float _maxOpenDuration = 1.25f;
    [SerializeField] float _minCloseDuration = 0.75f;
    [SerializeField] float _maxCloseDuration = 1.25f;

    [Space]
    [SerializeField] private List<FinalProductDropItemTarget> _icingAreas;

    [Space]
    [SerializeField] private List<Transform> _additionalGears;
    [SerializeField] private Transform _mainDriveGear;
    [SerializeField] private float _icingAreaRotationSpeed;
    [SerializeField] private float _additionalGearsSizeDifference;
    [SerializeField] private float _mainDriveGearSizeDifference;

    [Space]
    [SerializeField] private List<IEquatableObjectPair<Vector3, Transform>> _metalArmsList;

    [Space]
    [SerializeField] private List<UnlockableIcingNozzle> _unlockableNozzles;

    private Coroutine _icingProcessCoroutine;

    /// <summary>
    /// Number of completed runs, saved in CollectData and restored in Initialize; its value is
    /// reported to the achievement stat.
    /// </summary>
    private int _icingCount = 0;
    public bool IsAnyNozzleUnlocked
    {
        // True only when a progression manager exists and at least one nozzle is both unlocked in
        // progression and active and enabled.
        get
        {
            return _unlockableNozzles is not null && _unlockableNozzles.Count > 0 && _progressionManager != null && 
                _unlockableNozzles.Any(nozzle => _progressionManager.IsUnlocked(nozzle.UnlockType) && nozzle.isActiveAndEnabled);
        }
    }

    /// <summary>
    /// The running claw sequence, kept so that a new open or close can kill it before the two tween
    /// the same arms; its final callback sets it back to null.
    /// </summary>
    private Sequence _actualArmsSequence;
    private Sequence _actualIcingAreaSequence;

    /// <summary>
    /// Number of areas holding a product, counted when a run starts; it fixes the total icing and
    /// the per-tick amount for the whole run.
    /// </summary>
    private int _finalProductsInMachine = 0;

    public override void CustomAwake()
    {
        base.CustomAwake();

        // Without a MainController, neither the lever listener nor the container attach and detach
        // handlers are registered.
        if (MainController == null)
            return;

        MainController.OnChangeValue.AddListener(TurnMachine);

        _icingContainerDropTarget.OnAttachContainer += CloseClawsAroundContainer;
        _icingContainerDropTarget.OnDetachContainer += OpenClawsAroundContainer;
    }

    public void OnDestroy()
    {
        if (MainController == null)
            return;

        MainController.OnChangeValue.RemoveListener(TurnMachine);
    }

    /// <summary>
    /// Called on every lever change. For example, with MaxValue 1 and a margin of 0.1, the machine
    /// starts at a value of 0.9 or higher, and only if it is not already working.
    /// </summary>
    public void TurnMachine()
    {
        if (MainController == null)
            return;

        if (MainController.Value.Value >= MainController.Value.MaxValue - _turnMachineLeverMargin && !IsWorking.Value)
        {
            TurnOn(updateSteamEffect:true);
        }

        // Returning the lever to exactly zero sets _canStart again.
        if (MainController.Value.Value == 0)
        {
            _canStart = true;
        }
    }

    protected override bool TurnOn(bool checkPower = true, bool startWork = true, bool updateSteamEffect = true)
    {
        // The base call gets startWork false, because this method starts its own work coroutine
        // once its checks pass. If the base call fails, the lever is forced into its emergency
        // state.
        if (!base.TurnOn(checkPower, false, updateSteamEffect))
        {
            _leverController.Emergency();

            if (IsWorking.Value)
                IsWorking.Value = false;

            Logger?.Log(LogType.Log, "Icing Machine", this, $"No power for {transform.name}");
            return false;
        }

        // Each check below sends a warning and clears IsWorking, then returns false, so the lever
        // has no effect until the problem is resolved.
        if (_icingContainerDropTarget == null)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.IcingContainerNotConnected, NotificationType.Warning);

            if (IsWorking.Value)
                IsWorking.Value = false;

            Logger?.Log(LogType.Log, "Icing Machine", this, $"Icing container drop target is null");
            return false;
        }

        if (!_icingContainerDropTarget.IsItemAttached || !_icingContainerDropTarget.IsAttachingComplete)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.IcingContainerNotConnected, NotificationType.Warning);

            if (IsWorking.Value)
                IsWorking.Value = false;

            Logger?.Log(LogType.Log, "Icing Machine", this, $"Icing container is not attached");
            return false;
        }

        if (_icingContainerDropTarget.IcingContainer.IsEmpty)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.IcingContainerEmpty, NotificationType.Warning);

            if (IsWorking.Value)
                IsWorking.Value = false;

            Logger?.Log(LogType.Log, "Icing Machine", this, $"Icing container is empty");

            return false;
        }

        if (_icingAreas is not null && _icingAreas.Count <= 0 || 
            _icingAreas.FirstOrDefault(icingArea => icingArea.FinalProduct != null) == null)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.IcingMachineNoFinalProduct, NotificationType.Warning);

            if (IsWorking.Value)
                IsWorking.Value = false;

            Logger?.Log(LogType.Log, "Icing Machine", this, $"There's no final product tha can be covered with icing");
            return false;
        }

        // The container must hold enough for the whole run. For example, a portion size of 10 with
        // 3 products needs at least 30.
        if (_icingContainerDropTarget.IcingContainer.Amount < _icingPortionSize * _icingAreas.Count(icingArea => icingArea.FinalProduct != null))
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.IcingContainerNotEnoughIcing, NotificationType.Warning);

            if (IsWorking.Value)
                IsWorking.Value = false;

            Logger?.Log(LogType.Log, "Icing Machine", this, $"There is not enough topping in the topping container");
            return false;
        }

        // Every ingredient in the container must be of the Icing use type, not only the first one.
        if (_icingContainerDropTarget.IcingContainer.IngredientsParameters.Any(ingredient => ingredient.UseType != IngredientUseType.Icing))
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.IcingContainerInvalidIngredient, NotificationType.Warning);

            if (IsWorking.Value)
                IsWorking.Value = false;

            Logger?.Log(LogType.Log, "Icing Machine", this, $"Icing container has incorrect ingredients");

            return false;
        }

        // The machine refuses to start if any product already carries an Icing-type ingredient, so
        // icing cannot be applied twice.
        if (_icingAreas.Any(dropItemTarget => dropItemTarget.FinalProduct != null && 
        dropItemTarget.FinalProduct.IngredientParameters.TryGetIngredientParameterForUseType(IngredientUseType.Icing, out _)))
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.IcingAlreadyApplied, NotificationType.Warning);

            if (IsWorking.Value)
                IsWorking.Value = false;

            Logger?.Log(LogType.Log, "Packaging Machine", this, $"[Notification] Icing already applied");
            return false;
        }

        // This failure clears IsWorking but sends no notification, unlike the other checks.
        if (!TryGetUnlockedNozzle(out _))
        {
            if (IsWorking.Value)
                IsWorking.Value = false;

            Logger?.Log(LogType.Log, "Icing Machine", this, $"No unlocked icing nozzle");
            return false;
        }

        if (!_canStart)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.IcingMachineStartedWork, NotificationType.Information);
            _canStart = true;
        }
            
        PlayMainAudio();

        PlayAnimation(_startWorkAnimation);

        IsWorking.Value = true;

        SwitchPouringToppingParticles(true);

        _finalProductsInMachine = _icingAreas.Count(icingArea => icingArea.FinalProduct != null);

        // Only one icing process may run at a time, so any earlier coroutine is stopped before a
        // new one starts.
        if (_icingProcessCoroutine is not null)
            StopCoroutine(_icingProcessCoroutine);

        _icingProcessCoroutine = StartCoroutine(IcingProcess());

        Logger?.Log(LogType.Log, "Icing Machine", this, $"Icing Machine started working");
        return true;
    }

    //Turns the machine off by changing the bool IsWorking
    protected override void TurnOff()
    {
        base.TurnOff();

        // Killing the area sequence stops the platform, product and gear spins at their current
        // angles.
        _actualIcingAreaSequence?.Kill();

        // Releases the products that IcingProcess marked as in use.
        foreach (FinalProductDropItemTarget topping in _icingAreas)
        {
            if (topping.FinalProduct != null)
                topping.FinalProduct.IsInUse = false;
        }

        if (_icingProcessCoroutine is not null)
            StopCoroutine(_icingProcessCoroutine);

        PlayAnimation(_stopWorkAnimation);

        IsWorking.Value = false;
        Progress.Value = 0;

        // The lever is pushed into its emergency state on every stop, including a normal finish.
        _leverController.Emergency();

        StopMainAudio();

        SwitchPouringToppingParticles(false);

        _notificationsSystem.SendSideNotification(TranslationKeys.IcingMachineStoppedWork, NotificationType.Information);
        Logger?.Log(LogType.Log, "Icing Machine", this, $"Icing Machine stopped working");
    }

    private IEnumerator IcingProcess()
    {
        Progress.Value = 0;
        IsWorking.Value = true;

        // Each product is flagged as in use for the whole run; TurnOff clears the flag.
        RotateIcingAreas();

        foreach (FinalProductDropItemTarget icingArea in _icingAreas)
        {
            if (icingArea.FinalProduct != null)
                icingArea.FinalProduct.IsInUse = true;
        }

        // For example, a portion size of 10 with 3 products gives 30; each tick removes about 3,
        // so about 10 ticks at a 0.5 s interval take roughly 5 s. When a tick fails, the amount
        // left stays the same.
        int icingAmountLeft = _icingPortionSize * _finalProductsInMachine;

        // The loop also ends early once IsWorking becomes false.
        while (IsWorking.Value && icingAmountLeft > 0)
        {
            TransferIcingFromContainerToFinalProduct(ref icingAmountLeft);

            yield return new WaitForSeconds(_icingInterval);
        }

        // Quality is refreshed once, after all icing has been added.
        RefreshFinalProductsQuality();

        _icingCount++;
        IntActionStatData icingData = new(_icingCount);
        _statsManager.AddStat(_icingStatAchievement, icingData);

        TurnOff();
    }

    /// <summary>
    /// Each product gets `portion` of icing, while the container loses portion times the product
    /// count, capped at what it holds. For example, with 3 products and 2 units left, each product
    /// still gets 1 and the container loses 2.
    /// </summary>
    private void TransferIcingFromContainerToFinalProduct(ref int icingAmountLeft, int portion = 1)
    {
        if (!IsIcingContainerValid())
            return;

        if (!IsFinalProductValid())
            return;

        int icingAmount = portion * _finalProductsInMachine > _icingContainerDropTarget.IcingContainer.Amount.Value ? _icingContainerDropTarget.IcingContainer.Amount.Value : portion * _finalProductsInMachine;

        // Icing is added before it is removed. If the add fails, nothing leaves the container; if
        // the removal fails after a successful add, the tick does not count against
        // icingAmountLeft.
        if (!TryAddIcingToFinalProduct(portion))
            return;

        if (!TryRemoveIcingFromContainer(icingAmount))
            return;

        icingAmountLeft -= icingAmount;
    }

    /// <summary>
    /// Pours out of the container into a temporary IngredientContainer component added to this
    /// object, then destroys that component, so the icing is removed from the container without
    /// going anywhere else.
    /// </summary>
    private bool TryRemoveIcingFromContainer(int portion = 1)
    {
        if (!IsIcingContainerValid())
            return false;

        IPourable icingContainer = _icingContainerDropTarget.IcingContainer;

        if (icingContainer is null)
            return false;

        IngredientContainer ingredientContainer = gameObject.AddComponent<IngredientContainer>();

        if (!icingContainer.Pour(ingredientContainer, portion))
            return false;

        Destroy(ingredientContainer);
        // Refreshes the container's info text so it shows the new amount.
        _icingContainerDropTarget.IcingContainer.ShowObjectInfo?.UpdateText();

        return true;
    }

    /// <summary>
    /// Uses the first ingredient in the container and the first unlocked nozzle's index. Only
    /// active areas that hold a product receive icing, and the per-tick stat is applied once per
    /// successful call.
    /// </summary>
    private bool TryAddIcingToFinalProduct(int portion = 1)
    {
        if (!IsIcingContainerValid())
            return false;

        if (!IsFinalProductValid())
            return false;

        if (!TryGetUnlockedNozzle(out UnlockableIcingNozzle unlockedNozzle))
            return false;

        IngredientParameters ingredient = _icingContainerDropTarget.IcingContainer.IngredientsParameters.First();

        if (ingredient is null)
            return false;

        if (ingredient.UseType != IngredientUseType.Icing)
            return false;

        foreach (FinalProductDropItemTarget icingArea in _icingAreas)
        {
            if (!icingArea.isActiveAndEnabled || icingArea.FinalProduct == null)
                continue;

            icingArea.FinalProduct.AddIcing(ingredient, unlockedNozzle.NozzleIndex, portion);
        }

        if (_icingStat != null)
            ApplyStat(_icingStat);

        return true;
    }

    /// <summary>
    /// The container counts as usable only if the target and its container both exist, it is not
    /// empty, and it lists at least one ingredient.
    /// </summary>
    private bool IsIcingContainerValid()
    {
        if (_icingContainerDropTarget == null)
            return false;

        if (_icingContainerDropTarget.IcingContainer == null)
            return false;

        if (_icingContainerDropTarget.IcingContainer.IsEmpty)
            return false;

        ObservableList<IngredientParameters> containerIngredientParameters = _icingContainerDropTarget.IcingContainer.IngredientsParameters;

        if (containerIngredientParameters is null || containerIngredientParameters.Count <= 0)
            return false;

        return true;
    }

    /// <summary>
    /// True when at least one area holds a product, whether or not that area is active.
    /// </summary>
    private bool IsFinalProductValid()
    {
        if (_icingAreas is null)
            return false;

        if (_icingAreas.FirstOrDefault(icingArea => icingArea.FinalProduct != null) == null)
            return false;

        return true;
    }

    private void RefreshFinalProductsQuality()
    {
        if (_icingAreas is null || _icingAreas.Count <= 0)
            return;

        foreach (FinalProductDropItemTarget icingArea in _icingAreas)
        {
            // Inactive areas are skipped even if they hold a product.
            if (!icingArea.isActiveAndEnabled)
                continue;

            icingArea.FinalProduct?.RefreshQuality();
        }
    }

    /// <summary>
    /// Passes the string as an Animator trigger name, so it has to match a trigger parameter in the
    /// controller.
    /// </summary>
    private void PlayAnimation(string animationName)
    {
        _animatorActiveWork.SetTrigger(animationName);
    }

    /// <summary>
    /// Runs when a container is attached. After a 1 s delay, the close sound plays (stopping any
    /// earlier claw sound) and every arm rotates at the same time to its stored local rotation.
    /// Each arm gets its own random duration between the min and max close durations.
    /// </summary>
    private void CloseClawsAroundContainer()
    {
        if (_metalArmsList is null || _metalArmsList.Count <= 0)
            return;

        if (_actualArmsSequence is not null)
            _actualArmsSequence.Kill();

        _actualArmsSequence = DOTween.Sequence();

        _actualArmsSequence.AppendInterval(1f);
        _actualArmsSequence.InsertCallback(1f, () => { PlayAudio(_audioPlayerClaws, _audioSourceCloseClaws, _audioStorageCloseClaws, true); });

        _actualArmsSequence.Append(_metalArmsList[0].Value.DOLocalRotate(_metalArmsList[0].Key, UnityEngine.Random.Range(_minCloseDuration, _maxCloseDuration)).SetEase(Ease.Linear));

        for (int i = 1; i < _metalArmsList.Count; i++)
            _actualArmsSequence.Join(_metalArmsList[i].Value.DOLocalRotate(_metalArmsList[i].Key, UnityEngine.Random.Range(_minCloseDuration, _maxCloseDuration)).SetEase(Ease.Linear));

        _actualArmsSequence.AppendCallback(() => { _actualArmsSequence = null; });
    }

    /// <summary>
    /// Runs when a container is detached. It plays the open sound, raises the claw visual intensity
    /// to 0.25, and bounces every arm back.
    /// </summary>
    private void OpenClawsAroundContainer()
    {
        if (_metalArmsList is null || _metalArmsList.Count <= 0)
            return;

        if (_actualArmsSequence is not null)
            _actualArmsSequence.Kill();

        _actualArmsSequence = DOTween.Sequence();

        PlayAudio(_audioPlayerClaws, _audioSourceOpenClaws, _audioStorageOpenClaws, true);
        _clawsVisualsController.SetVisualParameter("Intensity", 0.25f, 0.1f);

        // The duration grows with the arm's world Y angle. For example, 80 degrees divided by 40,
        // times a random 1.0, gives 2 s.
        float duration = _metalArmsList[0].Value.rotation.eulerAngles.y / 40f * UnityEngine.Random.Range(_minOpenDuration, _maxOpenDuration);

        // Every arm ends at arm 0's world Y angle, with X and Z set to zero.
        Vector3 endRotation = new Vector3(0, _metalArmsList[0].Value.rotation.eulerAngles.y, 0);

        _actualArmsSequence.Append(_metalArmsList[0].Value.DOLocalRotate(endRotation, duration).SetEase(Ease.OutBounce));

        for (int i = 1; i < _metalArmsList.Count; i++)
        {
            duration = _metalArmsList[i].Value.rotation.eulerAngles.y / 40f * UnityEngine.Random.Range(_minOpenDuration, _maxOpenDuration);
            _actualArmsSequence.Join(_metalArmsList[i].Value.DOLocalRotate(endRotation, duration).SetEase(Ease.OutBounce));
        }

        // At 0.5 s into the sequence, the intensity fades back to zero over 0.25 s.
        _actualArmsSequence.InsertCallback(0.50f, () => { _clawsVisualsController.SetVisualParameter("Intensity", 0f, 0.25f); });
        _actualArmsSequence.AppendCallback(() => { _actualArmsSequence = null; });
    }

    /// <summary>
    /// Spins each active area's platform and its product one full relative turn over
    /// _icingAreaRotationSpeed seconds. Even indexes turn +360 degrees and odd indexes turn -360.
    /// </summary>
    private void RotateIcingAreas()
    {
        if (_icingAreas is not null && _icingAreas.Count <= 0)
            return;

        _actualIcingAreaSequence = DOTween.Sequence();

        int rotationPositionToggler = 0;

        for (int i = 0; i < _icingAreas.Count; i++)
        {
            if (!_icingAreas[i].isActiveAndEnabled)
                continue;

            if (i % 2 == 0)
                rotationPositionToggler = 1;
            else
                rotationPositionToggler = -1;

            _actualIcingAreaSequence.Join(_icingAreas[i].DropPlatform.DORotate(new Vector3(0, 360 * rotationPositionToggler, 0), _icingAreaRotationSpeed, RotateMode.FastBeyond360).SetRelative(true).SetEase(Ease.Linear));

            if (_icingAreas[i].FinalProduct != null)
                _actualIcingAreaSequence.Join(_icingAreas[i].FinalProduct.transform.DORotate(new Vector3(0, 360 * rotationPositionToggler, 0), _icingAreaRotationSpeed, RotateMode.FastBeyond360).SetRelative(true).SetEase(Ease.Linear));
        }

        // A toggler still at zero means no area was active, so no gears are turned.
        if (rotationPositionToggler == 0)
            return;

        if (_additionalGears is not null && _additionalGears.Count <= 0)
            return;

        for (int i = 0; i < _additionalGears.Count; i++)
        {
            if (!_additionalGears[i].gameObject.activeSelf)
                continue;

            // The gears take their direction from the last active area processed, and their turn
            // is scaled by the size difference. For example, 0.5 gives 180 degrees around X in the
            // same time as the areas.
            _actualIcingAreaSequence.Join(_additionalGears[i].DORotate(new Vector3(360 * rotationPositionToggler * _additionalGearsSizeDifference, 0, 0), _icingAreaRotationSpeed, RotateMode.FastBeyond360).SetRelative(true).SetEase(Ease.Linear));
        }

        if (_mainDriveGear == null)
            return;

        _actualIcingAreaSequence.Join(_mainDriveGear.DORotate(new Vector3(360 * rotationPositionToggler * _mainDriveGearSizeDifference, 0, 0), _icingAreaRotationSpeed, RotateMode.FastBeyond360).SetRelative(true).SetEase(Ease.Linear));
    }

    private void SwitchPouringToppingParticles(bool switchOn)
    {
        // Only areas holding a product are considered, and only those with a ParticleController
        // component play or stop particles.
        var finalProductDropItemTargets = _icingAreas.Where(icingArea => icingArea.FinalProduct != null);

        if (finalProductDropItemTargets is null)
            return;

        foreach (FinalProductDropItemTarget icingArea in finalProductDropItemTargets)
        {
            if (!icingArea.TryGetComponent(out ParticleController particleController)) continue;
            // The particles are given the container's ingredient parameters when they start.
            if (switchOn) particleController.Play(_icingContainerDropTarget.IcingContainer.IngredientsParameters);
            if (!switchOn) particleController.Stop();
        }
    }

    #region AUDIO

    /// <summary>
    /// Does nothing if any part is missing, including the storage's database. When stopAudio is
    /// true, the source is stopped before a random variant of the event plays.
    /// </summary>
    private static void PlayAudio(AudioPlayer audioPlayer, AudioSource audioSource, AudioStorage audioStorage, bool stopAudio = false)
    {
        if (audioPlayer == null || audioSource == null || audioStorage == null || audioStorage.AudioDatabase == null)
            return;

        if (stopAudio)
            StopAudio(audioPlayer, audioSource, audioStorage);

        audioPlayer.PlayEvent(audioStorage.GetRandomAudioEventVariant(), audioSource);
    }

    private static void StopAudio(AudioPlayer audioPlayer, AudioSource audioSource, AudioStorage audioStorage)
    {
        if (audioPlayer == null || audioSource == null || audioStorage == null)
            return;

        audioPlayer.StopAudio(audioSource);
    }

    private void PlayMainAudio()
    {
        PlayAudio(_audioPlayerMachine, _audioSourceWorkingMachine, _audioStorageWorkingMachine);
    }

    private void StopMainAudio()
    {
        StopAudio(_audioPlayerMachine, _audioSourceWorkingMachine, _audioStorageWorkingMachine);
    }

    #endregion

    public override bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null, 
        ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        // The base result is ignored; the return value comes from the final failure set, which the
        // base call also fills.
        base.CanBeInteractedWith(out failureReasons, caller, itemInHand, itemInInteraction);

        // These checks apply only when the held item carries an UpgradeModuleForMachine.
        if (_progressionManager != null && itemInHand != null && itemInHand.TryGetServiceLocatorComponent(
            out UpgradeModuleForMachine upgradeModuleForMachine, true, true))
        {
            if (_progressionManager.IsUnlocked(upgradeModuleForMachine.UnlockType))
                failureReasons.Add(FailureReason.AlreadyUnlocked);

            // IsNotEmpty is added when no active area is free, meaning every active area holds a
            // product.
            if (!CheckIfToppingAreasAreEmpty())
                failureReasons.Add(FailureReason.IsNotEmpty);
        }

        return failureReasons.Count == 0;
    }

    public IcingMachineSaveData CollectData(IcingMachineSaveData data)
    {
        data.IcingCount = _icingCount;

        data.IsWorking = IsWorking;

        return data;
    }

    /// <summary>
    /// A null save leaves the current state unchanged. A save taken while the machine was working
    /// starts it again through the full TurnOn checks.
    /// </summary>
    public void Initialize(IcingMachineSaveData save)
    {
        if (save is null)
            return;

        _icingCount = save.IcingCount;

        if (save.IsWorking)
            StartCoroutine(DelayStartMachine());
    }

    public bool TryGetUnlockedNozzle(out UnlockableIcingNozzle nozzle)
    {
        nozzle = null;

        if (!IsAnyNozzleUnlocked)
            return false;

        // Picks the first nozzle whose own IsUnlocked is true; the property above checks
        // progression state instead.
        nozzle = _unlockableNozzles.FirstOrDefault(unlockable => unlockable.IsUnlocked);

        return nozzle != null;
    }

    private bool CheckIfToppingAreasAreEmpty()
    {
        return _icingAreas.Any(toppingArea => toppingArea.isActiveAndEnabled && toppingArea.FinalProduct == null);
    }

    private IEnumerator DelayStartMachine()
    {
        // Waiting until the end of the frame delays TurnOn until after the current frame's
        // updates.
        yield return new WaitForEndOfFrame();

        TurnOn(updateSteamEffect:true);
    }

    /// <summary>
    /// Adds a line only for upgrades that resolve to an UnlockableIcingNozzle and are unlocked. The
    /// content carries the Installed text with the success colour, and missing nozzles are not
    /// listed.
    /// </summary>
    public override List<AdditionalInfoFieldContent> GetInfo()
    {
        List<AdditionalInfoFieldContent> info = base.GetInfo();

        if (_progressionManager != null)
        {
            if (_possibleUpgrades is not null && _possibleUpgrades.Count > 0)
            {
                foreach (var upgrade in _possibleUpgrades)
                {
                    if (_progressionManager.TryGetUnlockable(upgrade, out Unlockable unlockable))
                    {
                        if (unlockable is not UnlockableIcingNozzle) continue;

                        string upgradeLabel = TranslationKeys.GetTranslation(TranslationKeys.UnlocksPrefix, upgrade.ToString());
                        string upgradeContent = TranslationKeys.GetTranslation(TranslationKeys.GeneralPrefix, _progressionManager.IsUnlocked(upgrade) ? "Installed" : "Missing");
                        AdditionalInfoFieldContent content = new(upgradeLabel, upgradeContent, 
                            valueColor: _progressionManager.IsUnlocked(upgrade) ? _successColor : _errorColor);
                        
                        if(_progressionManager.IsUnlocked(upgrade)) info.Add(content);
                    }
                }
            }
        }

        return info;
    }
}
