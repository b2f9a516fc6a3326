/// <summary>
/// Node result states Running, Success and Failure, numbered implicitly from 0 to 2.
/// </summary>
public enum NodeState
{
    Running,
    Success,
    Failure
}
