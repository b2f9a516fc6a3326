using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

/// <summary>
/// Asset holding the entries of one kind, such as every item, quest or sound variant, by their
/// ids (an item's Guid).
/// </summary>
public abstract class DatabaseElement<T> : SerializedScriptableObject
{
    [OdinSerialize] public Dictionary<string, T> Entries = new Dictionary<string, T>();

    /// <summary>
    /// The entries in the order they were added; a new list on each call.
    /// </summary>
    public List<T> EntryList => Entries.Values.ToList();

    /// <summary>
    /// Folders this database groups its entries under; none by default.
    /// </summary>
    public virtual List<string> GetPath()
    {
        return new List<string>();
    }

    /// <summary>
    /// The entry with this id, or null when there is none.
    /// </summary>
    public T GetEntry(string id)
    {
        if (string.IsNullOrEmpty(id))
            return default;

        return Entries.TryGetValue(id, out T entry) ? entry : default;
    }
}
