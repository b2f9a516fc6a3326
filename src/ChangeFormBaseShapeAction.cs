/// <summary>
/// Changes the held press form's base shape to a heart and runs the base perform only if that
/// change is accepted.
/// </summary>
public class ChangeFormBaseShapeAction : BaseAction
{
	public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
	{
		if (!base.Available(playerServiceLocator, interactionItem, caller))
		{
			return false;
		}

		return true;
	}

	public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
	{
		// Without a PressForm on the held item, nothing happens and the base perform is skipped.
		if (!itemInHand.TryGetServiceLocatorComponent<PressForm>(out var pressForm, true, false))
		{
			return;
		}

		if(!pressForm.TrySetBaseShape(BaseShape.Heart))
		{
			return;
		}

		base.Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand);
	}
}
