/// <summary>
/// Result of the testing machine's hardness test.
/// </summary>
public enum Hardness
{
    Normal = 0,
    Delicate = 1,
    Crunchy = 2,
    Bad = 3
}
