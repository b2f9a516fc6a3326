/// <summary>
/// Serializable pairing of a string id with a value of any type.
/// </summary>
[System.Serializable]
public class IdToObjectPair<T>
{
    public string Id;
    public T Obj;

    public IdToObjectPair(string id, T obj)
    {
        Id = id;
        Obj = obj;
    }
}
