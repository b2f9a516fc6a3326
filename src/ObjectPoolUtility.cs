using UnityEngine;
using UnityEngine.Pool;

/// <summary>
/// A pool of copies of one prefab under a parent: a copy taken is shown, a copy given back is
/// hidden for reuse.
/// </summary>
public class ObjectPoolUtility : MonoBehaviour
{
    [SerializeField] private GameObject _prefab;
    [SerializeField] private Transform _parent;
    [SerializeField] private PoolType _poolType;
    [SerializeField] private int _maxSize = 100;

    private IObjectPool<GameObject> _pool;

    /// <summary>
    /// Made on first use, as a stack or a linked list as the pool type says.
    /// </summary>
    public IObjectPool<GameObject> Pool
    {
        get
        {
            if (_pool == null)
            {
                _pool = _poolType == PoolType.LinkedList
                    ? new LinkedPool<GameObject>(Create, Take, Return, pooledObject => Destroy(pooledObject), true, _maxSize)
                    : new ObjectPool<GameObject>(Create, Take, Return, pooledObject => Destroy(pooledObject), true, 10, _maxSize);
            }

            return _pool;
        }
    }

    private GameObject Create()
    {
        return Instantiate(_prefab, _parent != null ? _parent : transform);
    }

    private static void Take(GameObject pooledObject)
    {
        pooledObject.SetActive(true);
    }

    private static void Return(GameObject pooledObject)
    {
        pooledObject.SetActive(false);
    }
}
