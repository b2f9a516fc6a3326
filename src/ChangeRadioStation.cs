/*
 * Advances the radio injected from the service locator to its next station; the action is always
 * available and ignores its locator arguments.
 */
using Rewired;
using UnityEngine;
public class ChangeRadioStation : BaseAction
{
	[ServiceLocatorComponent(true, false)] private Radio _radio;

	public override bool Available(ServiceLocator characterServiceLocator, ServiceLocator itemInHand, ServiceLocator detectedItem)
	{
		return true;
	}

	public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
	{
		_radio.ChangeRadioStation();
	}

}
