using System;
using System.Collections.Generic;

namespace UiEffect
{
    /// <summary>
    /// Reuses released objects: Get hands back the last one released, or a new one.
    /// </summary>
    public class UiEffectObjectPool<T> where T : new()
    {
        readonly Stack<T> free = new Stack<T>();
        readonly Action<T> onGet, onRelease;

        public UiEffectObjectPool(Action<T> onGet, Action<T> onRelease)
        {
            this.onGet = onGet;
            this.onRelease = onRelease;
        }

        public T Get()
        {
            var item = free.Count == 0 ? new T() : free.Pop();
            if (onGet != null) onGet(item);
            return item;
        }

        public void Release(T item)
        {
            if (onRelease != null) onRelease(item);
            free.Push(item);
        }
    }
}
