/// <summary>
/// Order statuses with explicit values, from None at 0 to Failed at 6.
/// </summary>
public enum OrderStatus
{
    None = 0,
    Created = 1,
    InProgress = 2,
    Completed = 3,
    Accepted = 4,
    Rejected = 5,
    Failed = 6
}
