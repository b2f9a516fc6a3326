/*
 * Runs one customization session. OnStart subscribes to the customization manager's end event,
 * starts customization and opens a blocking view wired to the managers. The end event then
 * releases the cursor and the player and removes the subscription, and _machineIsOn stops a second
 * OnStart from opening another session while one is running.
 */
using UnityEngine;

public class CustomizationMachine : Machine
{
    [ServiceLocatorComponent]
	private CustomizationManager _customizationManager = null;
    [ServiceLocatorComponent]
	private FundsManager _fundsManager = null;
    [ServiceLocatorComponent]
	private CursorManager _cursorManager = null;
    [ServiceLocatorComponent]
	protected PlayerManager _playerManager = null;
	[ServiceLocatorComponent]
	protected CrosshairManager _crosshairManager = null;

	[SerializeField]
	private CustomizationMachineView _customizationMachineUIPrefab = null;
	[SerializeField]
	private LeverController _leverController = null;

	private BlockingWindowOpener<CustomizationMachineView> _windowOpener = new BlockingWindowOpener<CustomizationMachineView>();

	private bool _machineIsOn = false;

    public void OnStart()
    {
		if(_machineIsOn) { return; }
		StartUse();
    }
    
	private void OnLayoutSelectorUse()
    {
        if (_windowOpener == null) { return; }
		// The view gets UnblockPlayer as its back callback, so leaving through the window also
		// releases the player.
		_windowOpener.OnOpenWindow(_customizationMachineUIPrefab, out var customizationDeliveryView);
		if(customizationDeliveryView == null) { return; }
        customizationDeliveryView.InitializeWindow(_windowOpener.UnblockPlayer);
		customizationDeliveryView.SetParameters(_customizationManager, _fundsManager);
    }

    private void StartUse()
    {
        // Subscribing before the window opens lets an end raised from the window's buttons reach
        // EndCustomization. The handler removes itself, so each session adds exactly one
        // subscription.
        _customizationManager.OnEndCustomization += EndCustomization;
        // The restore point is recorded before the window's selector previews a style.
        _customizationManager.StartCustomization();
        OnLayoutSelectorUse();
        _machineIsOn = true;
		Logger?.Log(LogType.Log, "Customization Machine", this, $"The customization machine is start working");
    }

	private void StopUse()
	{
		// Without a player manager nothing is reset, so _machineIsOn stays true and later OnStart
		// calls are ignored.
		if(_playerManager == null) { return; }
		
		_machineIsOn = false;
        _cursorManager.DeactivateCursor();
        _windowOpener.UnblockPlayer();
		Logger?.Log(LogType.Log, "Customization Machine", this, $"The customization machine is stop working");
	}
	
	private void EndCustomization(bool value)
	{
		StopUse();
		_customizationManager.OnEndCustomization -= EndCustomization;
	}
}
