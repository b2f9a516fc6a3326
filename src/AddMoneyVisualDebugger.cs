/// <summary>
/// Adds three debug buttons whose callbacks credit 10, 100 or 1000 to the FundsManager with
/// notifyListeners false; CustomStart runs the base setup before adding them.
/// </summary>
public class AddMoneyVisualDebugger : VisualDebugger
{
    [ServiceLocatorComponent(true, false)] private FundsManager _fundsManager;

    public override void CustomStart()
    {
        base.CustomStart();

        AddButton(this, (button) => { AddMoney(10); }, "", "", "10");
        AddButton(this, (button) => { AddMoney(100); }, "", "", "100");
        AddButton(this, (button) => { AddMoney(1000); }, "", "", "1000");
    }

    void AddMoney(int money)
    {
        _fundsManager.AddAmount(money, notifyListeners:false);
    }
}
