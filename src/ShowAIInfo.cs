/*
 * Info display for an AI helper. When this instance is the one currently shown, it sets a single
 * field titled "AI Robot Helper" with an empty value. ShowInfo and HideInfo defer to the base
 * class.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShowAIInfo : ShowAdditionalInfo
{
    public override void ShowInfo()
    {
        base.ShowInfo();
    }

    public override void HideInfo()
    {
        base.HideInfo();
    }


    public override void UpdateText()
    {
        if (AdditionalInfo == null)
        {
            return;
        }

        if (AdditionalInfo.CheckCurrentShowAdditionalInfo(this))
        {
            List<AdditionalInfoFieldContent> result = new();
            AdditionalInfoFieldContent resultFieldContent = new("AI Robot Helper", string.Empty);
            result.Add(resultFieldContent);
            AdditionalInfo.SetAdditionalInfoText(result);
        }
        UpdateChart();
    }

    private void UpdateChart()
    {
    }
}
