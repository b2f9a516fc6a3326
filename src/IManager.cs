/// <summary>
/// Gives managers an optional reset hook whose default implementation does nothing.
/// </summary>
public interface IManager
{
  public void CustomReset() { }
}
