/// <summary>
/// Something holding an amount that others can read and watch.
/// </summary>
public interface IAmount
{
    ReferenceValue<int> Amount { get; set; }
}
