// Stand-in for the engine: fixed-point vectors and the integer trigonometry behind them.
using System;

namespace Photon.Deterministic {
  [Serializable]
  public struct FPVector2 {
    public FP X;
    public FP Y;

    public FPVector2(FP x, FP y) {
      X = x;
      Y = y;
    }

    public static FPVector2 Zero { get { return default(FPVector2); } }
    public static FPVector2 Up { get { return new FPVector2(0, 1); } }
    public static FPVector2 Right { get { return new FPVector2(1, 0); } }

    public static FPVector2 operator +(FPVector2 a, FPVector2 b) { return new FPVector2(a.X + b.X, a.Y + b.Y); }
    public static FPVector2 operator -(FPVector2 a, FPVector2 b) { return new FPVector2(a.X - b.X, a.Y - b.Y); }
    public static FPVector2 operator -(FPVector2 a) { return new FPVector2(-a.X, -a.Y); }
    public static FPVector2 operator *(FPVector2 a, FP s) { return new FPVector2(a.X * s, a.Y * s); }
    public static FPVector2 operator *(FP s, FPVector2 a) { return new FPVector2(a.X * s, a.Y * s); }
    public static FPVector2 operator /(FPVector2 a, FP s) { return new FPVector2(a.X / s, a.Y / s); }

    /// <summary>
    /// The integer square root of the raw squares, so no precision is lost on the way.
    /// </summary>
    public FP Magnitude {
      get {
        var x = (Int128)X.RawValue;
        var y = (Int128)Y.RawValue;
        return FP.FromRaw((long)FP.ISqrt((UInt128)(x * x + y * y)));
      }
    }

    /// <summary>
    /// Unit length in the same direction; Zero stays Zero.
    /// </summary>
    public FPVector2 Normalized {
      get {
        var m = Magnitude;
        if (m.RawValue == 0)
          return Zero;
        return new FPVector2(X / m, Y / m);
      }
    }

    public static FP Distance(FPVector2 a, FPVector2 b) { return (a - b).Magnitude; }

    public static FP Dot(FPVector2 a, FPVector2 b) { return a.X * b.X + a.Y * b.Y; }

    /// <summary>
    /// Rotates counter-clockwise by the given radians: Rotate(Up, pi/2) is (-1, 0).
    /// </summary>
    public static FPVector2 Rotate(FPVector2 v, FP radians) {
      long cos, sin;
      FPTrig.CosSin(radians, out cos, out sin);
      var x = (Int128)v.X.RawValue;
      var y = (Int128)v.Y.RawValue;
      const long half = 1L << (FPTrig.Bits - 1);
      return new FPVector2(
        FP.FromRaw((long)((x * cos - y * sin + half) >> FPTrig.Bits)),
        FP.FromRaw((long)((x * sin + y * cos + half) >> FPTrig.Bits)));
    }

    /// <summary>
    /// The signed angle in (-pi, pi] that turns `from` onto `to`, positive counter-clockwise:
    /// RadiansSigned(Up, Right) is -pi/2.
    /// </summary>
    public static FP RadiansSigned(FPVector2 from, FPVector2 to) {
      Int128 fx = from.X.RawValue, fy = from.Y.RawValue, tx = to.X.RawValue, ty = to.Y.RawValue;
      return FPTrig.Atan2(fx * ty - fy * tx, fx * tx + fy * ty);
    }

    /// <summary>
    /// Mirrors v on the line whose normal is given (normal of unit length).
    /// </summary>
    public static FPVector2 Reflect(FPVector2 v, FPVector2 normal) {
      return v - normal * (2 * Dot(v, normal));
    }

    public override string ToString() { return "(" + X + ", " + Y + ")"; }
  }

  [Serializable]
  public struct FPVector3 {
    public FP X;
    public FP Y;
    public FP Z;

    public override string ToString() { return "(" + X + ", " + Y + ", " + Z + ")"; }
  }

  [Serializable]
  public struct FPQuaternion {
    public FP X;
    public FP Y;
    public FP Z;
    public FP W;

    public override string ToString() { return "(" + X + ", " + Y + ", " + Z + ", " + W + ")"; }
  }

  /// <summary>
  /// CORDIC on integers scaled by 2^30: rotation mode for cos/sin, vectoring mode for atan2.
  /// </summary>
  static class FPTrig {
    internal const int Bits = 30;
    const long Pi = 3373259426;
    const long HalfPi = Pi / 2;
    const long TwoPi = Pi * 2;
    // 1 / product of the CORDIC gains, scaled by 2^30.
    const long InvGain = 652032874;
    // atan(2^-i), scaled by 2^30.
    static readonly long[] Atan = {
      843314857, 497837829, 263043837, 133525159, 67021687, 33543516, 16775851, 8388437, 4194283, 2097149,
      1048576, 524288, 262144, 131072, 65536, 32768, 16384, 8192, 4096, 2048,
      1024, 512, 256, 128, 64, 32, 16, 8, 4, 2 };

    internal static void CosSin(FP radians, out long cos, out long sin) {
      long a = (radians.RawValue << (Bits - FP.Precision)) % TwoPi;
      if (a > Pi) a -= TwoPi;
      if (a < -Pi) a += TwoPi;
      var negate = false;
      if (a > HalfPi) { a -= Pi; negate = true; }
      else if (a < -HalfPi) { a += Pi; negate = true; }

      long x = InvGain, y = 0;
      for (int i = 0; i < Atan.Length; ++i) {
        long nx;
        if (a >= 0) { nx = x - (y >> i); y += x >> i; a -= Atan[i]; }
        else { nx = x + (y >> i); y -= x >> i; a += Atan[i]; }
        x = nx;
      }
      cos = negate ? -x : x;
      sin = negate ? -y : y;
    }

    internal static FP Atan2(Int128 y, Int128 x) {
      if (x == 0 && y == 0)
        return FP._0;
      // Scale both so the larger lies in [2^40, 2^41): enough bits, no overflow.
      var m = Int128.Max(Int128.Abs(x), Int128.Abs(y));
      while (m >= ((Int128)1 << 41)) { x >>= 1; y >>= 1; m >>= 1; }
      while (m < ((Int128)1 << 40)) { x <<= 1; y <<= 1; m <<= 1; }
      long lx = (long)x, ly = (long)y, z = 0;
      if (lx < 0) {
        long t = lx;
        if (ly >= 0) { lx = ly; ly = -t; z = HalfPi; }
        else { lx = -ly; ly = t; z = -HalfPi; }
      }
      for (int i = 0; i < Atan.Length; ++i) {
        long nx;
        if (ly > 0) { nx = lx + (ly >> i); ly -= lx >> i; z += Atan[i]; }
        else { nx = lx - (ly >> i); ly += lx >> i; z -= Atan[i]; }
        lx = nx;
      }
      const long half = 1L << (Bits - FP.Precision - 1);
      return FP.FromRaw((z + half) >> (Bits - FP.Precision));
    }
  }
}
