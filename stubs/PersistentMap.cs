// Stand-in for the engine: an immutable map (copy-on-write sorted array).
using System;
using System.Collections.Generic;

namespace Photon.Deterministic {
  /// <summary>
  /// Add and AddOrSet return a new map and leave this one as it was. Entries are kept sorted by
  /// key, so Iterator() walks them in key order. default(PersistentMap) is the empty map.
  /// </summary>
  public struct PersistentMap<K, V> {
    readonly KeyValuePair<K, V>[] _entries;

    PersistentMap(KeyValuePair<K, V>[] entries) {
      _entries = entries;
    }

    public int Count { get { return _entries == null ? 0 : _entries.Length; } }

    /// <summary>
    /// Throws ArgumentException when the key is already there (use AddOrSet to replace).
    /// </summary>
    public PersistentMap<K, V> Add(K key, V value) {
      if (IndexOf(key) >= 0)
        throw new ArgumentException("PersistentMap: key already present: " + key);
      return AddOrSet(key, value);
    }

    public PersistentMap<K, V> AddOrSet(K key, V value) {
      var index = IndexOf(key);
      KeyValuePair<K, V>[] entries;
      if (index >= 0) {
        entries = (KeyValuePair<K, V>[])_entries.Clone();
      } else {
        index = ~index;
        entries = new KeyValuePair<K, V>[Count + 1];
        if (_entries != null) {
          Array.Copy(_entries, 0, entries, 0, index);
          Array.Copy(_entries, index, entries, index + 1, _entries.Length - index);
        }
      }
      entries[index] = new KeyValuePair<K, V>(key, value);
      return new PersistentMap<K, V>(entries);
    }

    public bool TryFind(K key, out V value) {
      var index = IndexOf(key);
      value = index >= 0 ? _entries[index].Value : default(V);
      return index >= 0;
    }

    public IEnumerable<KeyValuePair<K, V>> Iterator() {
      return _entries ?? Array.Empty<KeyValuePair<K, V>>();
    }

    /// <summary>
    /// The index of the key, or the bitwise complement of where it would go.
    /// </summary>
    int IndexOf(K key) {
      int lo = 0, hi = Count - 1;
      var comparer = Comparer<K>.Default;
      while (lo <= hi) {
        var mid = (lo + hi) >> 1;
        var c = comparer.Compare(_entries[mid].Key, key);
        if (c == 0) return mid;
        if (c < 0) lo = mid + 1; else hi = mid - 1;
      }
      return ~lo;
    }
  }
}
