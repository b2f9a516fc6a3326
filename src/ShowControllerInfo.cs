/*
 * Info display that fills the shared info panel with a MachineElementController's info, but only
 * while this instance is the one currently shown. TryGetAdditionalInfo looks for the Machine among
 * its parents when none is assigned, and asks it for this controller's info text.
 */
using UnityEngine;


public class ShowControllerInfo : ShowAdditionalInfo
{

    [SerializeField] private MachineElementController _controller;
    [SerializeField] private Machine _machine;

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

        if (_controller == null)
        {
            return;
        }

        if (AdditionalInfo.CheckCurrentShowAdditionalInfo(this))
        {
            AdditionalInfo.SetAdditionalInfoText(_controller.GetControllerInfo());
        }

    }

    public bool TryGetAdditionalInfo(out string additionalInfo)
    {
        if (_machine == null)
        {
            _machine = GetComponentInParent<Machine>();
        }

        // With no Machine in the parent chain, the result is an empty string and false.
        if (_machine == null)
        {
            additionalInfo = string.Empty;
            return false;
        }

        return _machine.TryGetControllerInfo(_controller, out additionalInfo);
    }


}
