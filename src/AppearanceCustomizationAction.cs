using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Cinemachine;

/// <summary>
/// Logic for applying customization data on ServiceLocators.
/// </summary>
public class AppearanceCustomizationAction : BaseAction, IServiceLocatorComponent, IAwake
{
	public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator itemInHand, ServiceLocator detectedItem)
	{
		// Always available, without running the base checks.
		return true;
	}

	public void CustomAwake()
	{
		
	}
}
