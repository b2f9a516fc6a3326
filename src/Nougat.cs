/*
 * Component for Nougat that builds its info-panel rows, decides whether it can be interacted with,
 * and plays its module-install and movement sounds. On Awake it registers a logger and fetches an
 * optional ShowAdditionalInfo from the same object. When both that component and the AI controller
 * exist, it refreshes the panel whenever either maintenance mode changes. GetInfo reads
 * maintenance state and energy from AIController and unlocked functions from AIUpgradeManager, and
 * colors the values through VisualsManager. Movement audio is guarded by a flag, so repeated play
 * or stop calls do nothing.
 */
using System.Collections.Generic;
using ObbeRelLogger;
using UnityEngine;
using LogType = ObbeRelLogger.LogType;

public class Nougat : MonoBehaviour, IAI, IServiceLocatorComponent, IInteractable, IHasInfo, IPlayAudio, IUpgradeable, ILogger
{
    [ServiceLocatorComponent] [SerializeField] protected AIController _aiController;
    [ServiceLocatorComponent] [SerializeField] protected AIUpgradeManager _aiUpgradeManager;
    [ServiceLocatorComponent] [SerializeField] protected VisualsManager _visualsManager;
    [SerializeField] private AudioPlayer _audioPlayerModuleInstall;
    [SerializeField] private AudioSource _audioSourceModuleInstall;
    [SerializeField] private AudioStorage _audioStorageModuleInstall;
    [SerializeField] private AudioPlayer _audioPlayerMovement;
    [SerializeField] private AudioSource _audioSourceMovement;
    [SerializeField] private AudioStorage _audioStorageMovement;
    
    /// <summary>
    /// True between a PlayAudioMovement call and the next StopAudioMovement call.
    /// </summary>
    private bool _movementIsPlaying;
    
    private ShowAdditionalInfo _showAdditionalInfo;
    
    [field: ServiceLocatorComponent(true, false)]
    public Logger Logger { get; set; }

    public ServiceLocator MyServiceLocator { get; set; }

    [field: SerializeField] public List<FailureReason> IgnoreReasons { get; set; }

    private void Awake()
    {
        ((ILogger)this).TryRegisterLogger();

        // The ShowAdditionalInfo component is optional and may stay null. This call must run
        // before the subscription below, which checks for it.
        TryGetComponent(out _showAdditionalInfo);

        TryRegisterToOnMaintenanceModeChanged();
    }

    public List<AdditionalInfoFieldContent> GetInfo()
    {
        List<AdditionalInfoFieldContent> additionalInfoFieldContents = new List<AdditionalInfoFieldContent>();
        
        // Without VisualsManager no colors can be chosen, so an empty list is returned and the
        // error is logged if a logger is set.
        if (_visualsManager == null)
        {
            Logger?.Log(LogType.Error, nameof(Nougat), this, "VisualsManager is missing");
            return additionalInfoFieldContents;
        }
        
        // Maintenance Mode
        if (_aiController != null)
        {
            // Either normal or temporary maintenance counts as On, shown in the success color;
            // otherwise the row shows Off in the error color.
            bool maintenanceModeIsEnabled = _aiController.IsInMaintenanceMode || _aiController.IsInTemporaryMaintenanceMode;
            AdditionalInfoFieldContent maintenanceModeStatus = new AdditionalInfoFieldContent(TranslationKeys.GetTranslation<string>(TranslationKeys.AIPrefix, "Maintenance mode"), 
                TranslationKeys.GetTranslation<string>(TranslationKeys.GeneralPrefix, maintenanceModeIsEnabled ? "On" : "Off"),
                valueColor: maintenanceModeIsEnabled ? _visualsManager.GetColor(ColorType.Success) : _visualsManager.GetColor(ColorType.Error));
            additionalInfoFieldContents.Add(maintenanceModeStatus);
        
            // Battery Status
            AdditionalInfoFieldContent batteryState = new AdditionalInfoFieldContent(TranslationKeys.GetTranslation<string>(TranslationKeys.AIPrefix, "Battery status"),
                $"{_aiController.EnergyPercentage:F0}%",
                valueColor: _aiController.EnergyPercentage > 20 ? _visualsManager.GetColor(ColorType.Success) : _aiController.EnergyPercentage > 10 ? _visualsManager.GetColor(ColorType.Warning) : _visualsManager.GetColor(ColorType.Error));
            // Energy is shown rounded to a whole percent: above 20 uses the success color, above
            // 10 up to 20 uses warning, and 10 or below uses error. Example: 15.4 shows "15%" in
            // warning.
            additionalInfoFieldContents.Add(batteryState);
        }
        
        // Functions
        if (_aiUpgradeManager != null)
        {
            List<AIFunctionType> allowedFunctions = _aiUpgradeManager.AllowedFunctions;
            // The header and rows are added only when there is at least one allowed function; the
            // pattern also skips a null list.
            if (allowedFunctions is { Count: > 0 })
            {
                AdditionalInfoFieldContent functionsHeader = new AdditionalInfoFieldContent(TranslationKeys.GetTranslation<string>(TranslationKeys.AIPrefix, "Functions") + ":", string.Empty);
                additionalInfoFieldContents.Add(functionsHeader);
                
                foreach (AIFunctionType function in _aiUpgradeManager.AllowedFunctions)
                {
                    // Each allowed function gets a row whose label is translated from the enum
                    // name. The value is Installed in the success color if the function is
                    // unlocked, or Missing in the error color otherwise.
                    AdditionalInfoFieldContent functionStatus = new AdditionalInfoFieldContent(TranslationKeys.GetTranslation<string>(TranslationKeys.AIFunctionTypePrefix, function.ToString()), 
                        TranslationKeys.GetTranslation<string>(TranslationKeys.GeneralPrefix, _aiUpgradeManager.IsFunctionUnlocked(function) ? "Installed" : "Missing"),
                        valueColor: _aiUpgradeManager.IsFunctionUnlocked(function) ? _visualsManager.GetColor(ColorType.Success) : _visualsManager.GetColor(ColorType.Error));
                    additionalInfoFieldContents.Add(functionStatus);
                }
            }
        }

        // In Service
        if (_aiController != null)
        {
            // Occupied reports whether the controller is currently executing a command.
            AdditionalInfoFieldContent occupiedStatus = new AdditionalInfoFieldContent(TranslationKeys.GetTranslation<string>(TranslationKeys.AIPrefix, "Occupied"), 
                TranslationKeys.GetTranslation<string>(TranslationKeys.GeneralPrefix, _aiController.IsExecutingCommand ? "Yes" : "No"));
            additionalInfoFieldContents.Add(occupiedStatus);
        }
        
        return additionalInfoFieldContents;
    }
        
    private void TryRegisterToOnMaintenanceModeChanged()
    {
        // Both components are required, since the handlers call UpdateText on the info component
        // in response to controller events.
        if (_showAdditionalInfo == null)
        {
            return;
        }
            
        if (_aiController == null)
        {
            return;
        }

        // Both handlers ignore the event arguments and only refresh the displayed text.
        _aiController.OnMaintenanceModeChanged += (isInMaintenanceMode, _) => _showAdditionalInfo.UpdateText();
        _aiController.OnTemporaryMaintenanceModeChanged += _ => _showAdditionalInfo.UpdateText();
    }

    /// <summary>
    /// The caller and item arguments are not consulted; maintenance mode is the only rule checked.
    /// </summary>
    public bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null, ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        failureReasons = new HashSet<FailureReason>();
        
        // Nougat
        if (_aiController != null)
        {
            // Maintenance Mode
            if (!_aiController.IsInMaintenanceMode && !_aiController.IsInTemporaryMaintenanceMode)
            {
                // This fails only when neither maintenance mode is active; with no controller no
                // reason is added, so interaction is allowed.
                failureReasons.Add(FailureReason.NotInMaintenanceMode);
            }
        }

        // Success means the reason set is empty.
        return failureReasons.Count == 0;
    }

    /// <summary>
    /// The module-install sound has no guard and plays on every call.
    /// </summary>
    public void PlayAudioModuleInstall()
    {
        ((IPlayAudio)this).PlayAudio(_audioPlayerModuleInstall, _audioSourceModuleInstall, _audioStorageModuleInstall, false);
    }

    public void PlayAudioMovement()
    {
        // Skipping when the sound is already playing keeps it from restarting on each call.
        if (_movementIsPlaying)
        {
            return;
        }
        
        ((IPlayAudio)this).PlayAudio(_audioPlayerMovement, _audioSourceMovement, _audioStorageMovement, false);
        _movementIsPlaying = true;
    }
    
    public void StopAudioMovement()
    {
        // The sound is stopped only if it was started, and clearing the flag lets it be played
        // again.
        if (!_movementIsPlaying)
        {
            return;
        }
        
        ((IPlayAudio)this).StopAudio(_audioPlayerMovement, _audioSourceMovement);
        _movementIsPlaying = false;
    }
}
