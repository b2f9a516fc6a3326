/*
 * Info display that, while it is the one currently shown, fills the info panel with its
 * PouringController's GetControllerInfo fields. It stops early if the panel or the controller is
 * missing.
 */
using UnityEngine;


public class ShowPouringInfo : ShowAdditionalInfo
{
    [SerializeField] private PouringController _pouringController;


    public override void ShowInfo()
    {
        base.ShowInfo();
    }

    public override void UpdateText()
    {
        if (AdditionalInfo == null)
        {
            return;
        }

        if (_pouringController == null)
        {
            return;
        }

        if (AdditionalInfo.CheckCurrentShowAdditionalInfo(this))
        {
            AdditionalInfo.SetAdditionalInfoText(_pouringController.GetControllerInfo());
        }
    }
}
