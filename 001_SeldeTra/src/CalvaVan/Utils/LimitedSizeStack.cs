using System.Collections;
using System.Collections.Generic;

namespace CalvaVan.Utils
{
    /// <summary>
    /// A stack that keeps at most a given number of items; a push past the limit drops the oldest.
    /// </summary>
    public class LimitedSizeStack<T> : IEnumerable<T>
    {
        private readonly int _maxSize;
        private readonly LinkedList<T> _items = new LinkedList<T>();

        public LimitedSizeStack(int maxSize)
        {
            _maxSize = maxSize;
        }

        public void Push(T item)
        {
            _items.AddFirst(item);
            if (_items.Count > _maxSize)
                _items.RemoveLast();
        }

        public T Pop()
        {
            var item = _items.First.Value;
            _items.RemoveFirst();
            return item;
        }

        public void Clear()
        {
            _items.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
