/*
 * Shows the price, available funds and currency for a customization session. It also holds a
 * warning panel, an accept blocker and a reputation requirement shown as filled stars.
 * SetParameters must run before the text setters, because SetFundsText and SetCurrency read the
 * funds manager it stores. InitializeWindow supplies the callback that the back and accept buttons
 * invoke before they end the session through the customization manager.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CustomizationMachineView : MonoBehaviour, IWindow
{
	[SerializeField] private TextMeshProUGUI _priceText;
	[SerializeField] private TextMeshProUGUI _currencyPriceText;
	[SerializeField] private TextMeshProUGUI _fundsText;
    [SerializeField] private TextMeshProUGUI _currencyFundsText;
	[SerializeField] private Transform _warningPanel;
	[SerializeField] private List<ReputationStar> _reputationStars;
	[SerializeField] private ButtonBlocker _acceptBlocker;
	[SerializeField] private Transform _reputationAnnouncement;
	
	private CustomizationManager _customizationManager;
    private FundsManager _fundsManager;
	private UnityAction _onBack;

	public WindowManager Manager { get; set; }

    public GameObject MyObject => gameObject;

    public int Priority { get; set; }

    public bool CanBeClosedByManager { get; set; }

    public bool IsOnTop { get; set; }

	public bool ShouldActivateCursor { get; set; } = true;

	public bool ShouldDeactivateCrosshair { get; set; } = true;

	/// <summary>
	/// activeInHierarchy is false while any parent is inactive, even if the panel itself is
	/// switched on.
	/// </summary>
	public bool IsWarningShowed => _warningPanel.gameObject.activeInHierarchy;

    public bool IsReputationAnnouncementShowed => _reputationAnnouncement.gameObject.activeInHierarchy;

	public void SetParameters(CustomizationManager customizationManager, FundsManager fundsManager)
    {
        _customizationManager = customizationManager;
        _fundsManager = fundsManager;
		_customizationManager?.RegisterCustomizationMachineView(this);
		
		SetCurrency();
		SetFundsText();
		SetPriceText(_customizationManager.CurrentObjectPrice);
	}

	public void SetActive(bool toggle)
    {
		gameObject.SetActive(toggle);
	}

    public void BackButton()
    {
        // The manager is fetched again from the window manager's service locator, not taken from
        // SetParameters. The back callback runs first, then customization ends with false, meaning
        // not accepted.
        Manager.MyServiceLocator.TryGetServiceLocatorComponent<CustomizationManager>(out var customizationManager);
        _customizationManager = customizationManager;
		_onBack?.Invoke();
		_customizationManager.EndCustomization(false);
    }

    public void AcceptedButton()
    {
        // Same lookup and order as BackButton, but customization ends with true.
        Manager.MyServiceLocator.TryGetServiceLocatorComponent<CustomizationManager>(out var customizationManager);
        _customizationManager = customizationManager;
		_onBack?.Invoke();
		_customizationManager.EndCustomization(true);
    }

    public void InitializeWindow(UnityAction onBack)
    {
        _onBack = onBack;
    }
    
	public void SetPriceText(int value)
    {
		_priceText.text = value.ToString();
    }

    public void SetFundsText()
    {
		_fundsText.text = _fundsManager.AvailableFunds.ToString();
    }

    private void SetCurrency()
    {
        _currencyPriceText.text = _fundsManager.Currency;
        _currencyFundsText.text = _fundsManager.Currency;
    }

    public void ActivateAcceptBlocker(bool active)
    {
        if(_acceptBlocker == null) { return; }
        if(active)
        {
            _acceptBlocker.Block();
        }
        else
        {
            _acceptBlocker.Unblock();
        }
    }

    public void ShowReputationAnnouncement(bool show, int requiredReputation = 0)
    {
        if(_reputationAnnouncement == null) { return; }
        
        _reputationAnnouncement.gameObject.SetActive(show);
        // Stars are refilled even when the announcement is hidden, and the default requirement of
        // 0 clears every star.
        FillReputationStars(requiredReputation);
    }

    /// <summary>
    /// Clears every star, then fills the first value stars, so value must not exceed the number of
    /// stars or the indexing throws. For 3 with five stars, stars 0 to 2 are filled and stars 3 and
    /// 4 stay empty.
    /// </summary>
    private void FillReputationStars(int value)
    {
        ClearReputationStars();
        for(int i = 0; i < value; ++i)
        {
            _reputationStars[i].RefreshFilling(1f, 1f, 5f);
        }
    }

    private void ClearReputationStars()
    {
        for(int i = 0; i < _reputationStars.Count; ++i)
        {
            _reputationStars[i].RefreshFilling(0f, 1f, 5f);
        }
    }

    public void ShowWarningPanel(bool show)
    {
        _warningPanel.gameObject.SetActive(show);
    }
}
