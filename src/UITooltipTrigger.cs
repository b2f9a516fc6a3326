using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shows its tooltip content through the UITooltipManager while the pointer is over this UI
/// element and the component is enabled.
/// </summary>
public class UITooltipTrigger : MonoBehaviour, IServiceLocatorComponent, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private UITooltipContent _content = new();

    [ServiceLocatorComponent] private UITooltipManager _tooltipManager;

    private bool _isShown;

    public ServiceLocator MyServiceLocator { get; set; }

    /// <summary>
    /// A tooltip on screen shows the new content at once.
    /// </summary>
    public void SetTooltipContent(UITooltipContent content)
    {
        _content = content;
        if (_isShown)
            ShowTooltip();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (enabled)
            ShowTooltip();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        HideTooltip();
    }

    private void OnDisable()
    {
        HideTooltip();
    }

    private void ShowTooltip()
    {
        // UI spawned after the start looks the manager up on first use.
        if (_tooltipManager == null && SceneServiceLocator.Instance != null)
            SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out _tooltipManager, false, true);
        if (_tooltipManager == null)
            return;

        _tooltipManager.ShowTooltip(_content);
        _isShown = true;
    }

    private void HideTooltip()
    {
        if (!_isShown)
            return;

        _isShown = false;
        if (_tooltipManager != null)
            _tooltipManager.HideTooltip();
    }
}
