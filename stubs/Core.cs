// Stand-in for the engine: frame base types, assert, events pool, buffer, logging, profiler.
using System;
using System.Collections.Generic;
using Photon.Deterministic;

namespace Quantum.Core {
  public abstract class FrameBase : DeterministicFrame {
    public abstract IEntityManifoldFilter EntityManifoldFilter { get; }
  }

  public interface IFrameInternal {
    EventBase EventHead { get; }
    void UpdatePlayerData();
  }

  public interface IEntityManifoldFilter {
    bool Filter(FrameBase frame, DynamicScene.Manifold manifold);
  }

  public static class Assert {
    public static void Check(bool condition) {
      if (!condition)
        throw new InvalidOperationException("Assertion failed");
    }
  }
}

namespace Quantum.Collections {
  // Named by a using in the game code; holds nothing.
  internal static class NamespaceHolder { }
}

namespace Quantum.Profiling {
  // Named by a using in the game code; holds nothing.
  internal static class NamespaceHolder { }
}

namespace Quantum.Physics2D {
  // Named by a using alias in the game code; holds nothing.
  internal static class NamespaceHolder { }
}

namespace Quantum {
  /// <summary>
  /// Events form a singly linked list through _tail, newest first.
  /// </summary>
  public abstract class EventBase {
    public EventBase _tail;
    public abstract void Release();
  }

  /// <summary>
  /// A free list per event type: Alloc reuses a released event (its fields keep their old values
  /// until set) or makes a new one.
  /// </summary>
  public static class EventPool<T> where T : EventBase, new() {
    static readonly Stack<T> _free = new Stack<T>();

    public static T Alloc() {
      lock (_free) {
        return _free.Count > 0 ? _free.Pop() : new T();
      }
    }

    public static void Release(T evnt) {
      evnt._tail = null;
      lock (_free) {
        _free.Push(evnt);
      }
    }
  }

  /// <summary>
  /// A fixed-capacity buffer in pinned memory, starting empty.
  /// </summary>
  public unsafe struct Buffer<T> where T : unmanaged {
    T[] _items;

    public int Count;

    public static Buffer<T> Alloc(int capacity) {
      var buffer = new Buffer<T>();
      buffer._items = GC.AllocateArray<T>(capacity, pinned: true);
      return buffer;
    }

    public T* this[int index] {
      get {
        fixed (T* p = _items) return p + index;
      }
    }
  }

  /// <summary>
  /// Every line goes to Sink, which is Console.WriteLine unless the host sets another.
  /// </summary>
  public static class Log {
    public static Action<string> Sink = Console.WriteLine;

    public static void Info(object message) { Sink(message == null ? "" : message.ToString()); }
    public static void Warn(object message) { Sink("Warning: " + message); }

    public static void Error(string format, params object[] args) {
      Sink("Error: " + (args == null || args.Length == 0 ? format : string.Format(format, args)));
    }

    public static void Exception(Exception exception) { Sink("Exception: " + exception); }
  }

  /// <summary>
  /// Nothing is measured.
  /// </summary>
  public static class Profiler {
    public static void Start(string name) { }
    public static void End() { }
  }
}
