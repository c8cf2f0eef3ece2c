/*
 * Hands out and takes back List<T> objects through one static pool per element type T; the pool is
 * given a delegate that empties a list.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace UiEffect
{
    public static class UiEffectListPool<T>
    {
        private static readonly UiEffectObjectPool<List<T>> s_ListPool = new UiEffectObjectPool<List<T>> (null, l => l.Clear());

        public static List<T> Get()
        {
            return s_ListPool.Get();
        }

        public static void Release (List<T> toRelease)
        {
            s_ListPool.Release (toRelease);
        }
    }
}
