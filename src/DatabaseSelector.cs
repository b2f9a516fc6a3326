using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks entries of a database by their ids, through a dictionary built from it.
/// </summary>
public abstract class DatabaseSelector<TDatabase, TElement> : MonoBehaviour
    where TDatabase : DatabaseElement<TElement>
{
    [SerializeField] protected TDatabase _database;

    protected Dictionary<string, TElement> activeDict = new Dictionary<string, TElement>();

    /// <summary>
    /// Rebuilds the dictionary from the database, so later changes to it are not seen until the
    /// next call; without a database it is empty.
    /// </summary>
    protected void GenerateDictionary()
    {
        activeDict = _database == null
            ? new Dictionary<string, TElement>()
            : new Dictionary<string, TElement>(_database.Entries);
    }
}
