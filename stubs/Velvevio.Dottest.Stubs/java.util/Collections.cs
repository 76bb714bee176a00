// Stand-in for the java.util collection interfaces and classes that travel in the engine's messages.
using System;
using System.Collections;
using System.Collections.Generic;

namespace java.util
{
    /// <summary>
    /// Gives Java collection interfaces over .NET lists and a dictionary, iterating a snapshot.
    /// </summary>
    public interface Collection : java.lang.Iterable
    {
        bool add(object item);
        int size();
        object[] toArray();
    }

    public interface List : Collection
    {
        object get(int index);
    }

    public interface Set : Collection
    {
    }

    public interface Map
    {
        object put(object key, object value);
        object get(object key);
        Set keySet();
    }

    [Serializable]
    public class ArrayList : List
    {
        private readonly List<object> _items = new List<object>();

        public bool add(object item)
        {
            _items.Add(item);
            return true;
        }

        public object get(int index)
        {
            return _items[index];
        }

        public int size()
        {
            return _items.Count;
        }

        public object[] toArray()
        {
            return _items.ToArray();
        }

        public Iterator iterator()
        {
            return new SnapshotCursor(_items);
        }
    }

    [Serializable]
    public class HashSet : Set
    {
        private readonly List<object> _items = new List<object>();

        public bool add(object item)
        {
            if (_items.Contains(item))
            {
                return false;
            }
            _items.Add(item);
            return true;
        }

        public int size()
        {
            return _items.Count;
        }

        public object[] toArray()
        {
            return _items.ToArray();
        }

        public Iterator iterator()
        {
            return new SnapshotCursor(_items);
        }
    }

    [Serializable]
    public class Hashtable : Map
    {
        private readonly Dictionary<object, object> _entries = new Dictionary<object, object>();

        public object put(object key, object value)
        {
            _entries.TryGetValue(key, out object previous);
            _entries[key] = value;
            return previous;
        }

        public object get(object key)
        {
            // A null key gives null here, where Java's Hashtable throws NullPointerException.
            return key != null && _entries.TryGetValue(key, out object value) ? value : null;
        }

        public object remove(object key)
        {
            object previous = get(key);
            _entries.Remove(key);
            return previous;
        }

        public Set keySet()
        {
            var keys = new HashSet();
            foreach (object key in _entries.Keys)
            {
                keys.add(key);
            }
            return keys;
        }

        public Enumeration keys()
        {
            return new SnapshotCursor(_entries.Keys);
        }

        public int size()
        {
            return _entries.Count;
        }
    }

    /// <summary>
    /// A null key in put throws ArgumentNullException from the dictionary, unlike Java's HashMap,
    /// which accepts one.
    /// </summary>
    [Serializable]
    public class HashMap : Hashtable
    {
    }
}
