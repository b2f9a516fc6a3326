/// <summary>
/// When an additional operation runs: Start or End of a command, Before or After its step; Always
/// matches either.
/// </summary>
public enum ExecutionTiming
{
    Always,
    Start,
    End,
    Before,
    After
}
