/// <summary>
/// Update hook, CustomUpdate, paired with a read-only Enabled flag.
/// </summary>
public interface IUpdateable
{
    bool Enabled {get;}
    void CustomUpdate();
}
