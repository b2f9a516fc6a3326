/// <summary>
/// How a value is compared with a target; None accepts any value.
/// </summary>
public enum ComparisonType
{
    None = 0,
    IsEqual = 1,
    IsNotEqual = 2,
    IsLess = 3,
    IsGreater = 4,
    IsLessOrEqual = 5,
    IsGreaterOrEqual = 6
}
