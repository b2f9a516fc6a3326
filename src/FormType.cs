/// <summary>
/// Kind of form a press slot shows.
/// </summary>
public enum FormType
{
    None = 0,
    ChocolateBar = 1
}
