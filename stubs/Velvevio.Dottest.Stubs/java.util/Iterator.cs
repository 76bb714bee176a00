// Stand-in for java.util.Iterator and java.util.Enumeration, the Java cursors over a collection.
using System;
using System.Collections;

namespace java.util
{
    public interface Iterator
    {
        bool hasNext();
        object next();
    }

    public interface Enumeration
    {
        bool hasMoreElements();
        object nextElement();
    }

    // Walks a snapshot of the items, so the collection may change while it is walked, as in Java.
    [Serializable]
    internal sealed class SnapshotCursor : Iterator, Enumeration
    {
        private readonly object[] _items;
        private int _position;

        internal SnapshotCursor(ICollection items)
        {
            _items = new object[items.Count];
            items.CopyTo(_items, 0);
        }

        public bool hasNext()
        {
            return _position < _items.Length;
        }

        public object next()
        {
            if (!hasNext())
            {
                throw new InvalidOperationException("NoSuchElementException");
            }
            return _items[_position++];
        }

        public bool hasMoreElements()
        {
            return hasNext();
        }

        public object nextElement()
        {
            return next();
        }
    }
}
