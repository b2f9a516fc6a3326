// Stand-in for UnityEngine.Pool's IObjectPool, ObjectPool and LinkedPool (Unity engine): keeps released objects for reuse, up to a maximum.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public interface IObjectPool<T> where T : class
    {
        int CountInactive { get; }
        T Get();
        void Release(T element);
        void Clear();
    }

    public class ObjectPool<T> : IObjectPool<T> where T : class
    {
        private readonly Stack<T> _inactive = new Stack<T>();
        private readonly Func<T> _create;
        private readonly Action<T> _onGet, _onRelease, _onDestroy;
        private readonly bool _collectionCheck;
        private readonly int _maxSize;

        /// <summary>
        /// Here defaultCapacity is ignored and maxSize is not checked. Unity's ObjectPool throws
        /// ArgumentException when maxSize is zero or less. In this stub, such a pool keeps nothing:
        /// Release always calls actionOnDestroy.
        /// </summary>
        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null,
            bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            _create = createFunc ?? throw new ArgumentNullException(nameof(createFunc));
            _onGet = actionOnGet; _onRelease = actionOnRelease; _onDestroy = actionOnDestroy;
            _collectionCheck = collectionCheck; _maxSize = maxSize;
        }

        public int CountInactive => _inactive.Count;

        public T Get()
        {
            T element;
            if (_inactive.Count > 0) element = _inactive.Pop();
            else element = _create();
            _onGet?.Invoke(element);
            return element;
        }

        public void Release(T element)
        {
            if (_collectionCheck && _inactive.Contains(element))
                throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
            _onRelease?.Invoke(element);
            if (_inactive.Count < _maxSize) _inactive.Push(element);
            else _onDestroy?.Invoke(element);
        }

        public void Clear()
        {
            foreach (T element in _inactive) _onDestroy?.Invoke(element);
            _inactive.Clear();
        }
    }

    /// <summary>
    /// Here LinkedPool is a subclass of ObjectPool and keeps its objects in the same stack. In
    /// Unity it is a separate IObjectPool class built on a linked list, so there a LinkedPool is
    /// not an ObjectPool.
    /// </summary>
    public class LinkedPool<T> : ObjectPool<T> where T : class
    {
        public LinkedPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null,
            bool collectionCheck = true, int maxSize = 10000)
            : base(createFunc, actionOnGet, actionOnRelease, actionOnDestroy, collectionCheck, 0, maxSize) { }
    }
}
