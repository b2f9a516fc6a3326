/// <summary>
/// Order difficulty. The int values are used as weights and penalty factors, so None counts zero.
/// </summary>
public enum DifficultyLevel
{
    None = 0,
    Easy = 1,
    Medium = 2,
    Hard = 3
}
