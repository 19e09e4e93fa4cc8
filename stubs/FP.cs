// Stand-in for the engine: fixed-point math (16.16 on a long raw value).
using System;
using System.Globalization;

namespace Photon.Deterministic {
  /// <summary>
  /// A 16.16 fixed-point number. Every operation works on the integer raw value, so results are
  /// the same on every machine.
  /// </summary>
  [Serializable]
  public struct FP : IComparable<FP>, IEquatable<FP> {
    public const int Precision = 16;
    internal const long One = 1L << Precision;

    public long RawValue;

    public static readonly FP _0    = FromRaw(0);
    public static readonly FP _1    = FromRaw(One);
    public static readonly FP _2    = FromRaw(One * 2);
    public static readonly FP _3    = FromRaw(One * 3);
    public static readonly FP _8    = FromRaw(One * 8);
    public static readonly FP _100  = FromRaw(One * 100);
    public static readonly FP _0_01 = FromRaw(655);
    public static readonly FP _0_05 = FromRaw(3277);
    public static readonly FP _0_10 = FromRaw(6554);
    public static readonly FP _0_20 = FromRaw(13107);
    public static readonly FP _0_25 = FromRaw(One / 4);
    public static readonly FP _0_50 = FromRaw(One / 2);

    public static FP FromRaw(long raw) {
      FP f;
      f.RawValue = raw;
      return f;
    }

    /// <summary>
    /// Rounds to the nearest raw step. Not deterministic across machines, so only for data and
    /// tests.
    /// </summary>
    public static FP FromFloat_UNSAFE(float value) {
      return FromRaw((long)Math.Round((double)value * One));
    }

    /// <summary>
    /// The integer part, rounded down (floor).
    /// </summary>
    public int AsInt { get { return (int)(RawValue >> Precision); } }

    public static implicit operator FP(int value) { return FromRaw((long)value << Precision); }
    public static explicit operator int(FP value) { return value.AsInt; }

    public static FP operator +(FP a, FP b) { return FromRaw(a.RawValue + b.RawValue); }
    public static FP operator -(FP a, FP b) { return FromRaw(a.RawValue - b.RawValue); }
    public static FP operator -(FP a) { return FromRaw(-a.RawValue); }
    public static FP operator +(FP a) { return a; }
    public static FP operator *(FP a, FP b) { return FromRaw((long)(((Int128)a.RawValue * b.RawValue) >> Precision)); }
    public static FP operator /(FP a, FP b) { return FromRaw((long)(((Int128)a.RawValue << Precision) / b.RawValue)); }

    public static bool operator ==(FP a, FP b) { return a.RawValue == b.RawValue; }
    public static bool operator !=(FP a, FP b) { return a.RawValue != b.RawValue; }
    public static bool operator <(FP a, FP b) { return a.RawValue < b.RawValue; }
    public static bool operator >(FP a, FP b) { return a.RawValue > b.RawValue; }
    public static bool operator <=(FP a, FP b) { return a.RawValue <= b.RawValue; }
    public static bool operator >=(FP a, FP b) { return a.RawValue >= b.RawValue; }

    public static FP Max(FP a, FP b) { return a.RawValue >= b.RawValue ? a : b; }
    public static FP Min(FP a, FP b) { return a.RawValue <= b.RawValue ? a : b; }
    public static FP Abs(FP a) { return a.RawValue < 0 ? -a : a; }

    /// <summary>
    /// sqrt(raw / 2^16) * 2^16 = sqrt(raw * 2^16), taken as an integer square root.
    /// </summary>
    public static FP Sqrt(FP a) {
      if (a.RawValue < 0)
        throw new ArgumentOutOfRangeException("a", "Sqrt of a negative number");
      return FromRaw((long)ISqrt((UInt128)a.RawValue << Precision));
    }

    /// <summary>
    /// The largest r with r * r &lt;= n, bit by bit.
    /// </summary>
    internal static ulong ISqrt(UInt128 n) {
      UInt128 result = 0;
      UInt128 bit = (UInt128)1 << 126;
      while (bit > n)
        bit >>= 2;
      while (bit != 0) {
        if (n >= result + bit) {
          n -= result + bit;
          result = (result >> 1) + bit;
        } else {
          result >>= 1;
        }
        bit >>= 2;
      }
      return (ulong)result;
    }

    public int CompareTo(FP other) { return RawValue.CompareTo(other.RawValue); }
    public bool Equals(FP other) { return RawValue == other.RawValue; }
    public override bool Equals(object obj) { return obj is FP && ((FP)obj).RawValue == RawValue; }
    public override int GetHashCode() { return RawValue.GetHashCode(); }

    /// <summary>
    /// Invariant decimal, rounded to 4 places: "1.5", "-0.25", "0.01".
    /// </summary>
    public override string ToString() {
      return Math.Round((decimal)RawValue / One, 4).ToString("0.####", CultureInfo.InvariantCulture);
    }
  }
}
