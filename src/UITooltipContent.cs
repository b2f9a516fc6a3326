/*
 * Serializable tooltip data: plain title and description strings, I2 term equivalents and a UseI2
 * flag.
 */
using System;
using I2.Loc;

[Serializable]
public class UITooltipContent
{
    public bool UseI2;

    public string Title = "";
    [TermsPopup]
    public string TitleI2 = "";

    public string Description = "";
    [TermsPopup]
    public string DescriptionI2 = "";

}
