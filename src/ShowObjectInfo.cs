/// <summary>
/// Shows the rows of the IHasInfo on its object or above it (a machine, a container, an item).
/// </summary>
public class ShowObjectInfo : ShowAdditionalInfo
{
    private IHasInfo _hasInfo;

    public override void UpdateText()
    {
        if (AdditionalInfo == null)
            return;

        _hasInfo ??= GetComponentInParent<IHasInfo>(true);
        if (_hasInfo == null)
            return;

        if (AdditionalInfo.CheckCurrentShowAdditionalInfo(this))
            AdditionalInfo.SetAdditionalInfoText(_hasInfo.GetInfo());
    }
}
