// Stand-in for the engine: RNG, frame base class, session config, player ref and small helpers.
using System;
using System.Collections.Generic;

namespace Photon.Deterministic {
  /// <summary>
  /// xorshift64* seeded through splitmix64. A single ulong, so it lives in frame memory.
  /// </summary>
  [Serializable]
  public struct RNGSession {
    ulong _state;

    public RNGSession(int seed) {
      ulong z = (ulong)(uint)seed + 0x9E3779B97F4A7C15UL;
      z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
      z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
      z ^= z >> 31;
      _state = z == 0 ? 1 : z;
    }

    uint NextUInt() {
      _state ^= _state >> 12;
      _state ^= _state << 25;
      _state ^= _state >> 27;
      return (uint)((_state * 0x2545F4914F6CDD1DUL) >> 32);
    }

    /// <summary>
    /// An int in [minInclusive, maxExclusive); minInclusive when the range is empty.
    /// </summary>
    public int Next(int minInclusive, int maxExclusive) {
      if (maxExclusive <= minInclusive)
        return minInclusive;
      var range = (ulong)(uint)(maxExclusive - minInclusive);
      return minInclusive + (int)(((ulong)NextUInt() * range) >> 32);
    }

    /// <summary>
    /// An FP in [min, max) in raw steps of 2^-16 of the range.
    /// </summary>
    public FP Next(FP min, FP max) {
      return min + (max - min) * FP.FromRaw(NextUInt() >> 16);
    }
  }

  public abstract class DeterministicFrame {
    readonly Dictionary<int, byte[]> _rawRpcs = new Dictionary<int, byte[]>();

    public int Number { get; set; }

    /// <summary>
    /// The bytes the host handed in for the player, once: a second call returns null.
    /// </summary>
    public byte[] GetRawRpc(int player) {
      byte[] data;
      return _rawRpcs.Remove(player, out data) ? data : null;
    }

    public void SetRawRpc(int player, byte[] data) {
      _rawRpcs[player] = data;
    }

    public abstract byte[] Serialize();
    public abstract void Deserialize(byte[] data);
    public abstract void Reset();
    public abstract ulong CalculateChecksum();
    public abstract void CopyFrom(DeterministicFrame frame);
    public abstract void Free();
  }

  public class DeterministicSessionConfig {
    public int PlayerCount;
  }

  [Serializable]
  public struct PlayerRef {
    int _index;

    public static implicit operator PlayerRef(int index) {
      PlayerRef p;
      p._index = index;
      return p;
    }

    public static explicit operator int(PlayerRef player) { return player._index; }

    public override string ToString() { return _index.ToString(); }
  }

  public struct Tuple<T0, T1> {
    public T0 Item0;
    public T1 Item1;

    public Tuple(T0 item0, T1 item1) {
      Item0 = item0;
      Item1 = item1;
    }
  }

  public static class Tuple {
    public static Tuple<T0, T1> Create<T0, T1>(T0 item0, T1 item1) {
      return new Tuple<T0, T1>(item0, item1);
    }
  }

  public class DebugBuildAttribute : Attribute {
  }
}
