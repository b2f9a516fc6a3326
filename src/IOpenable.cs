/// <summary>
/// Offers optional open and close hooks for containers; both defaults do nothing.
/// </summary>
public interface IOpenable
{
  public void OpenContainer() { }
  public void CloseContainer() { }
}
