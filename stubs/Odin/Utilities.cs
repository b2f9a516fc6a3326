// Stand-in for Sirenix.Utilities' collection extensions (Odin Inspector): ForEach over any sequence and AddRange on a set.
using System;
using System.Collections.Generic;

namespace Sirenix.Utilities
{
    public static class LinqExtensions
    {
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source) action(item);
            return source;
        }

        public static HashSet<T> AddRange<T>(this HashSet<T> set, IEnumerable<T> items)
        {
            foreach (T item in items) set.Add(item);
            return set;
        }
    }
}
