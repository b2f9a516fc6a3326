/*
 * Holds the ash a furnace produces: AddAsh raises the amount and caps it at the maximum. It sends
 * one warning when the pit is full and one notice when it is almost full, each guarded by its own
 * flag. Cleaning spawns a pickup item that is handed to the AI or the local player when they have
 * room, and then resets the amount. Its fill fraction is also used for the info panel, the
 * interaction check and save data.
 */
using System.Collections.Generic;
using UnityEngine;

public class FurnaceAshPit : MachinePart, IHasInfo, ICleanable
{
    [ServiceLocatorComponent(true, false)]
    protected NotificationsSystem _notificationsSystem;
    [ServiceLocatorComponent(true, false)]
    protected AIController _aiController;
    [ServiceLocatorComponent(true, false)]
    protected PlayerManager _playerManager;

    [field: SerializeField]
    public ReferenceValue<int> Amount { get; set; }

    public ObservableList<IngredientParameters> IngredientsParameters { get; set; }

    [Range(0, 100)]
    [SerializeField]
    private int _almostFullAmount = 80;
    [Range(0, 100)]
    [SerializeField]
    private int _minPercentageToUse = 1;
    [SerializeField]
    private ItemData _ashVisualsItemData;
    [SerializeField]
    private bool _generateVisualsForAI;
    [SerializeField]
    private bool _debugMode;

    private bool _almostFullNotificationShown;
    private bool _fullNotificationShown;

    public float MaxAshAmount => Amount.Max;

    public bool IsFull => Amount.Value >= Amount.Max;

    /// <summary>
    /// Both values are cast to float so the division gives a fraction; with integer division,
    /// 85/100 would give 0.
    /// </summary>
    public float FillPercentage => (float)Amount.Value / (float)Amount.Max;

    public bool CanBeCleaned => FillPercentage >= _minPercentageToUse / 100f;

    public float AlmostFullAmount => _almostFullAmount / 100f;

    public ShowAdditionalInfo AdditionalInfo { get; set; }

    // Methods

    public bool CheckIfCanBeCleaned()
    {
        return CanBeCleaned;
    }

    /// <summary>
    /// The out flag is read before adding, so callers see whether the pit was already full. The
    /// amount is capped at Max, and each notification is sent only while its flag is false, with
    /// the flag set right after sending. For example, with Max 100 and the threshold at 80, going
    /// from 75 to 85 sends the almost-full notice.
    /// </summary>
    public void AddAsh(int amount, out bool isFull)
    {
        isFull = IsFull;

        Amount.Value += amount;

        if (IsFull)
        {
            Amount.Value = Amount.Max;

            if (_fullNotificationShown == false && _notificationsSystem != null)
            {
                _notificationsSystem.SendSideNotification(TranslationKeys.AshPitIsFull, NotificationType.Warning);
                _fullNotificationShown = true;
            }
        }

        if (FillPercentage >= AlmostFullAmount && _almostFullNotificationShown == false && _notificationsSystem != null)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.AshPitIsAlmostFull, NotificationType.Information);
            _almostFullNotificationShown = true;
        }

        if (_debugMode == false)
        {
            return;
        }

        Debug.Log($"Ash amount: {Amount.Value}, Max ash amount: {Amount.Max}, " +
            $"Ash percentage: {FillPercentage:P0}");
    }

    public void Clean(bool usedByAI)
    {
        // The visuals are spawned before the reset.
        CreateAshVisuals(usedByAI);
        ((ICleanable)this).ResetAmount();
    }

    private void CreateAshVisuals(bool usedByAI = false)
    {
        if (_ashVisualsItemData == null)
        {
            return;
        }

        ServiceLocator ashVisualsInstance = Instantiate(_ashVisualsItemData.Prefab, transform.position, Quaternion.identity);
        SceneServiceLocator.Instance.ConnectObject(ashVisualsInstance.transform);

        if (ashVisualsInstance.TryGetServiceLocatorComponent(out PickupAction pickupAction, false, true) == false)
        {
            return;
        }

        // The AI takes the item only when it was the cleaner and its hand is empty. Otherwise the
        // local player takes it only if a quick-access slot is free. If neither applies, the
        // spawned item stays in the scene.
        if (usedByAI && _aiController != null && _aiController && _aiController.AIHand.IsHandEmpty)
        {
            pickupAction.Perform(_aiController.Nougat.MyServiceLocator, ashVisualsInstance, MyServiceLocator);
            return;
        }

        if (_playerManager.LocalPlayer.TryGetServiceLocatorComponent(out PickingUpItemControllerForPlayer pickerController, false, true) == false)
        {
            return;
        }

        if (pickerController.QuickAccessItemBar.IsAnySlotEmpty() == false)
        {
            return;
        }
        pickupAction.Perform(_playerManager.LocalPlayer, ashVisualsInstance, MyServiceLocator);
    }

    public List<AdditionalInfoFieldContent> GetInfo()
    {
        List<AdditionalInfoFieldContent> info = new List<AdditionalInfoFieldContent>();

        AdditionalInfoFieldContent machineIngredientInfo = new AdditionalInfoFieldContent((string)TranslationKeys.FillLevel, $"{FillPercentage:P0}");

        info.Add(machineIngredientInfo);

        return info;
    }

    public AshPitSaveData CollectData(AshPitSaveData data)
    {
        data.CurrentAshAmount = Amount.Value;

        return data;
    }

    public void Initialize(AshPitSaveData save)
    {
        if (save == null)
        {
            return;
        }

        // Restoring goes through AddAsh, so the saved amount is capped and the full or almost-full
        // notifications can fire on load.
        AddAsh(save.CurrentAshAmount, out _);
    }

    public override bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null, ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        failureReasons = new HashSet<FailureReason>();

        // The only failure reason is a fill below the cleaning minimum.
        if (CanBeCleaned == false)
        {
            failureReasons.Add(FailureReason.IncorrectAmount);
        }

        return failureReasons.Count == 0;
    }
}
