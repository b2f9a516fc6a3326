/*
 * Passes tooltip show and hide requests to whatever subscribes to its two events. With no
 * subscribers, the calls do nothing.
 */
using System;

using UnityEngine;

public class UITooltipManager : MonoBehaviour, IServiceLocatorComponent
{
    public ServiceLocator MyServiceLocator { get; set; }

	public event Action<UITooltipContent> OnShowTooltip;
    public event Action OnHideTooltip;
	
    public void ShowTooltip(UITooltipContent content)
    {
        OnShowTooltip?.Invoke(content);
    }
    
    public void HideTooltip()
    {
        OnHideTooltip?.Invoke();
    }
	
	
}
