/*
 * Order page that refreshes its sign through FadeActiveFields each time it opens.
 */
using UnityEngine;

public class BookOrderPage : BaseBookPage
{
    [SerializeField] private OrderSign _orderSign;

    public override void OpenPage()
    {
        base.OpenPage();
        _orderSign.FadeActiveFields(true, 0, 0);
    }
}
