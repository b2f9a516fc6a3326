/*
 * A book page that adds nothing to the base page's open and close behaviour.
 */
using UnityEngine;

public class EncyclopediaPage : BaseBookPage
{
    public override void OpenPage()
    {
        base.OpenPage();
    }

    public override void ClosePage()
    {
        base.ClosePage();
    }
}
