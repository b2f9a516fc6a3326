/// <summary>
/// Arrival asks the manager to collect the order; flying away clears its busy flag and stops audio.
/// </summary>
public class OrderZeppelin : Zeppelin
{
    public override void ZeppelinArrived()
    {
        _zeppelinManager.CollectOrder();
    }

    public override void ZeppelinFlewAway()
    {
        _zeppelinManager.OrderZeppelinIsBusy = false;
        StopAudio();
    }

    public override void UseZeppelin()
    {
        
    }
}
