/*
 * Runs a packing machine that wraps an attached chocolate in a chosen packaging design. The design
 * arrives through SetPackageInfo after OnLayoutSelectorUse opens the selection window, and
 * OnAttachChocolate drops it again when the attached shape does not fit. Pulling the lever close
 * to its maximum calls TurnOn, which checks power, the product and the design. TurnOn then starts
 * the sound, the animation, the product's movement and PackingProcess, which counts Progress in
 * seconds and calls Pack at _duration. TurnOff stops that coroutine and resets state, while
 * CollectData and Initialize save and restore the design and the working flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LogType = UnityEngine.LogType;
using UnityEngine.Events;

public class PackagingMachine : Machine
{
    /// <summary>
    /// How far below the lever's maximum still counts as fully pulled: with a maximum of 1 and a
    /// margin of 0.1, any value from 0.9 up turns the machine on.
    /// </summary>
    [SerializeField]
    [Range(0.05f, 0.85f)]
    private float _turnMachineLeverMargin = 0.1f;
    [SerializeField] private UnityEvent OnEndedWorking;

    [ServiceLocatorComponent(true, false)]
    private DesignerManager _designerManager;

    [SerializeField] private ActionStat _selectPackagingStat;
    [SerializeField] private ActionStat _packagingStat;
    [SerializeField] private PackingMachineSelectUI _selectUI;
    [SerializeField] private PackingArea _packingArea;
    /// <summary>
    /// Packing length in seconds, since PackingProcess raises Progress by one each second.
    /// </summary>
    [SerializeField] private float _duration;

    [SerializeField] private MoveToPointAnimation _moveToPointAnimation;
    [SerializeField] private LeverController _leverController;
    [SerializeField] private Animator _animatorActiveWork;
    [SerializeField] private string _workAnimation;
    [SerializeField] private string _activeAnimation;

    [SerializeField] private AudioPlayer _audioPlayerWorkingMachine;
    [SerializeField] private AudioSource _audioSourceWorkingMachine;
    [SerializeField] private AudioStorage _audioStorageWorkingMachine;

    [SerializeField] private AudioPlayer _audioPlayerWorkingPackaging;
    [SerializeField] private AudioSource _audioSourceWorkingPackaging;
    [SerializeField] private AudioStorage _audioStorageWorkingPackaging;

    [SerializeField] private AudioPlayer _audioPlayerDesignSelect;
    [SerializeField] private AudioSource _audioSourceDesignSelect;
    [SerializeField] private AudioStorage _audioStorageDesignSelect;

    private BlockingWindowOpener<PackingMachineSelectUI> _windowOpener = new BlockingWindowOpener<PackingMachineSelectUI>();
    private PackagingLayoutSaveInfo _saveLayoutInfo;
    
    private Coroutine _packingProcessCoroutine;

    private bool _canStart = true;

    public override void CustomAwake()
    {
        base.CustomAwake();
        // Every attachment to the packing area checks the chosen design again against the new
        // product's shape.
        _packingArea.OnAttach += OnAttachChocolate;
    }

    public void StartPacking()
    {
        TurnMachine();
    }

    public void StopPacking()
    {
        TurnOff();
    }

    /// <summary>
    /// Stores the chosen design, plays the selection sound and applies the selection stat; it does
    /// not start packing.
    /// </summary>
    public void SetPackageInfo(PackagingLayoutSaveInfo packagingLayoutSaveInfo)
    {
        _saveLayoutInfo = packagingLayoutSaveInfo;

        PlayAudio(_audioPlayerDesignSelect, _audioSourceDesignSelect, _audioStorageDesignSelect);

        if (_selectPackagingStat != null)
        {
            ApplyStat(_selectPackagingStat);
        }

        Logger?.Log(LogType.Log, "Packaging Machine", this, $"Set package info");
    }

    public override bool CheckIngredientInMachine(Ingredient ingredient, ServiceLocator caller)
    {
            // The caller is not forwarded: the base check always runs with caller null.
            return base.CheckIngredientInMachine(ingredient, caller: null);       
    }
    /// <summary>
    /// A lever value near the maximum turns the machine on only while it is idle, and a value of
    /// exactly zero sets _canStart.
    /// </summary>
    public void TurnMachine()
    {
        if (_leverController.Value >= _leverController.Value.MaxValue-_turnMachineLeverMargin && !IsWorking.Value) 
        {
           TurnOn();
        }

        if(_leverController.Value == 0)
        {
            _canStart = true;
        }
    }
    public void OnLayoutSelectorUse()
    {
        if (_windowOpener == null)
        {
            return;
        }

        // The selection window opens only when a product is attached; the product's base shape
        // type and the opener's UnblockPlayer are passed to the window.
        if (!_packingArea.IsItemAttached)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.NoProductToPack, NotificationType.Warning);
            return;
        }

        _windowOpener.OnOpenWindow(_selectUI, out PackingMachineSelectUI window);

        if (window == null)
        {
            return;
        }

        window.InitializeWindow(_windowOpener.UnblockPlayer, this,_packingArea.FinalProduct.ShapeLayoutSaveInfo.BaseShapeType);
    }

    /// <summary>
    /// Passes startWork false to the base and starts the work here through PackingProcess instead.
    /// The checks run in order: power, an attached and fully attached product, not yet packaged, a
    /// chosen design. Each failure notifies, clears IsWorking and returns false.
    /// </summary>
    protected override bool TurnOn(bool checkPower = true, bool startWork = true, bool updateSteamEffect = true)
    {
        if (!base.TurnOn(checkPower, false, updateSteamEffect))
        {
            _leverController.Emergency();
            if (IsWorking.Value)
            {

                IsWorking.Value = false;
            }
            Logger?.Log(LogType.Log, "Packaging Machine", this, $"No power for {transform.name}");
            return false;
        }

        if (!_packingArea.IsItemAttached || !_packingArea.IsAttachingComplete)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.NoProductToPack, NotificationType.Warning);
            if (IsWorking.Value)
            {
                IsWorking.Value = false;
            }
            Logger?.Log(LogType.Log, "Packaging Machine", this, $"[Notification] No product to pack");
            return false;
        }

        if (_packingArea.FinalProduct.IsPackaged)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.PickUpThePackedChocolate, NotificationType.Information);
            if (IsWorking.Value)
            {
                IsWorking.Value = false;
            }
            Logger?.Log(LogType.Log, "Packaging Machine", this, $"[Notification] Pick up the packed chocolate");
            return false;
        }

        if (_saveLayoutInfo == null)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.SelectPattern, NotificationType.Warning);
            if (IsWorking.Value)
            {
                IsWorking.Value = false;
            }
            Logger?.Log(LogType.Log, "Packaging Machine", this, $"[Notification] Pattern of box is not selected - SelectPattern");
            return false;
        }

        if (!_canStart )
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.PackagingMachineStartedWork, NotificationType.Information);
             _canStart = true;
        }

        PlayWorkingAudio();

        PlayAnimation(_workAnimation);

        _moveToPointAnimation.SetObjectToMove(_packingArea.FinalProduct.transform);
        _moveToPointAnimation.StartMove();

        IsWorking.Value = true;

        // Any running packing coroutine is stopped first, so Progress is not advanced twice per
        // second.
        if (_packingProcessCoroutine != null)
        {
            StopCoroutine(_packingProcessCoroutine);
        }

        _packingProcessCoroutine = StartCoroutine(PackingProcess());

        Logger?.Log(LogType.Log, "Packaging Machine", this, $"Packaging machine is start working");

        return true;
    }

    /// <summary>
    /// Also reached through StopPacking. The product is released from use only if a packing run was
    /// in progress. Progress goes back to 0 so the next run starts over, and the pick-up reminder
    /// appears when the area cannot take an item.
    /// </summary>
    protected override void TurnOff()
    {
        base.TurnOff();

        if (_packingProcessCoroutine != null)
        {
            StopCoroutine(_packingProcessCoroutine);
            _packingProcessCoroutine = null;

            if (_packingArea.FinalProduct != null)
            {
                _packingArea.FinalProduct.IsInUse = false;
            }
        }

        if (!_packingArea.CanItemBeAttached)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.PickUpThePackedChocolate, NotificationType.Information);
        }

        IsWorking.Value = false;

        Progress.Value = 0;

        _leverController.Emergency();

        StopAudios();

        Logger?.Log(LogType.Log, "Packaging Machine", this, $"Packaging machine is stop working");
    }

    /// <summary>
    /// Counts whole seconds in Progress while IsWorking stays true, so a _duration of 5 packs after
    /// about five seconds. If IsWorking turns false first, the loop ends below _duration and
    /// nothing is packed. The product is marked in use for the run.
    /// </summary>
    private IEnumerator PackingProcess()
    {
        if (_saveLayoutInfo == null)
        {
            yield break;
        }

        if (_packingArea.FinalProduct != null)
        {
            _packingArea.FinalProduct.IsInUse = true;
        }

        Progress.Value = 0;
        IsWorking.Value = true;

        while (IsWorking.Value && Progress.Value < _duration)
        {
            yield return new WaitForSeconds(1f);
            Progress.Value++;
        }

        if (Progress.Value >= _duration)
        {
            Pack();
        }
    }

    /// <summary>
    /// Without a design there is nothing to check. A design whose package type does not fit the new
    /// product's base shape is discarded, so TurnOn will ask for a new one.
    /// </summary>
    private void OnAttachChocolate()
    {
        if (_saveLayoutInfo == null)
        {
            return;
        }

        if (!_designerManager.CheckPackageFitting(_saveLayoutInfo.PackageType, _packingArea.FinalProduct.ShapeLayoutSaveInfo.BaseShapeType))
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.WrongShape, NotificationType.Warning);
            _saveLayoutInfo = null;
        }
    }

    /// <summary>
    /// Finishes a run: applies the packaging stat, releases the product and hands the design to the
    /// packing area.
    /// </summary>
    private void Pack()
    {
        if (_packagingStat != null)
        {
            ApplyStat(_packagingStat);
        }

        if (_packingArea.FinalProduct != null)
        {
            _packingArea.FinalProduct.IsInUse = false;
        }

        _packingArea.Pack(_saveLayoutInfo);

        Logger?.Log(LogType.Log, "Packaging Machine", this, $"Chocolate is packed");
    }

    private void PlayAnimation(string animationName)
    {
        _animatorActiveWork.SetTrigger(animationName);
    }

    /// <summary>
    /// Plays a random variant from the storage; if any piece is missing, the audio database
    /// included, the sound is skipped without a message.
    /// </summary>
    private void PlayAudio(AudioPlayer audioPlayer, AudioSource audioSource, AudioStorage audioStorage)
    {
        if (audioPlayer == null
            || audioSource == null
            || audioStorage == null
            || audioStorage.AudioDatabase == null)
        {
            return;
        }

        audioPlayer.PlayEvent(audioStorage.GetRandomAudioEventVariant(), audioSource);
    }
    private void PlayWorkingAudio()
    {
        PlayAudio(_audioPlayerWorkingMachine, _audioSourceWorkingMachine, _audioStorageWorkingMachine);
        PlayAudio(_audioPlayerWorkingPackaging, _audioSourceWorkingPackaging, _audioStorageWorkingPackaging);
    }

    private void StopAudio(AudioPlayer audioPlayer, AudioSource audioSource, AudioStorage audioStorage)
    {
        if (audioPlayer == null
            || audioSource == null
            || audioStorage == null)
        {
            return;
        }

        audioPlayer.StopAudio(audioSource);
    }

    private void StopAudios()
    {
        StopAudio(_audioPlayerWorkingMachine, _audioSourceWorkingMachine, _audioStorageWorkingMachine);
        StopAudio(_audioPlayerWorkingPackaging, _audioSourceWorkingPackaging, _audioStorageWorkingPackaging);
    }

    /// <summary>
    /// Writes the current design and working state into the given save object and returns it.
    /// </summary>
    public PackagingMachineSaveData CollectData(PackagingMachineSaveData data)
    {
        data.LayoutSaveInfo = _saveLayoutInfo;
        data.IsWorking = IsWorking;

        return data;
    }

    public void Initialize(PackagingMachineSaveData save)
    {
        if (save == null)
        {
            return;
        }

        _saveLayoutInfo = save.LayoutSaveInfo;

        // A machine saved while running restarts only if it also had a design.
        if (save.IsWorking && _saveLayoutInfo != null)
        {
             StartCoroutine(DelayStartMachine());
        }
    }

    /// <summary>
    /// TurnOn runs after two end-of-frame waits with all of its checks, so a restore without the
    /// product or the power in place leaves the machine off.
    /// </summary>
    private IEnumerator DelayStartMachine()
    {
         yield return new WaitForEndOfFrame();
         yield return new WaitForEndOfFrame();

         TurnOn();
    }

    /// <summary>
    /// Adds the current design row: the design's name, or a no-shape-selected message in the error
    /// color.
    /// </summary>
    public override System.Collections.Generic.List<AdditionalInfoFieldContent> GetInfo()
    {
        var content = base.GetInfo();

        content.Add(new AdditionalInfoFieldContent(TranslationKeys.Translate(TranslationKeys.CurrentDesign, null),
            _saveLayoutInfo != null ? _saveLayoutInfo.PackagingName : TranslationKeys.Translate(TranslationKeys.NoShapeSelected, null), null,
            _saveLayoutInfo != null ? _defaultColor : _errorColor));

        return content;
    }
}
