/// <summary>
/// Something whose state goes into a save record of type T and comes back from it. Initialize gets
/// null when there is nothing saved for it.
/// </summary>
public interface ISaveable<T>
{
    T CollectData(T data);
    void Initialize(T save);
}
