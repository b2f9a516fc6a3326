/// <summary>
/// Pool storage kinds: Stack is 0 and LinkedList is 1.
/// </summary>
public enum PoolType
{
    Stack, LinkedList,
}
