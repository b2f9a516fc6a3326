/*
 * Fills one process-step row with the step's icon and, when a tooltip trigger is assigned, a
 * localized tooltip titled by the step's description term.
 */
using UnityEngine;
using Manufacture;

public class RecipeBookProcessStepUI : MonoBehaviour
{
	[SerializeField] private UIImageMipmap _icon;
	[SerializeField] private UITooltipTrigger _description;

	public void Initialize(RecipeProcessStep step)
	{
		_icon.SetMipmap(step.Icon);

		if (_description != null)
		{
			_description.SetTooltipContent(new UITooltipContent { UseI2 = true, TitleI2 = step.Description.mTerm });
		}
	}
}
