// Stand-in for the engine: plain 2D physics of circle bodies against circle and box statics.
using System;
using System.Collections.Generic;
using Photon.Deterministic;

namespace Quantum.Core {
  public unsafe struct PhysicsBody {
    public void* Entity;
    public Transform2D* Transform2D;
    public DynamicBody* DynamicBody;
  }

  public interface IPhysicsBodySource {
    Map Map { get; }
    void CollectPhysicsBodies(List<PhysicsBody> bodies);
  }

  public interface IContactCallbacks {
    void OnStaticContact(PhysicsBody body, MapStaticCollider2D collider, FPVector2 point, FPVector2 normal, bool isTrigger);
    void OnDynamicContact(PhysicsBody a, PhysicsBody b, FPVector2 point, FPVector2 normal, bool isTrigger);
  }

  /// <summary>
  /// Holds no state of its own: the bodies are collected from the source on every call, so the
  /// scene always sees the frame's memory as it is.
  /// </summary>
  public unsafe class DynamicScene {
    public enum OverlapOptions { None, ExcludeDynamics }
    public enum LinecastOptions { None, ExludeDynamics }
    public struct Manifold { }

    readonly IPhysicsBodySource _source;
    readonly List<PhysicsBody> _bodies = new List<PhysicsBody>();

    public DynamicScene(IPhysicsBodySource source) {
      _source = source;
    }

    List<MapStaticCollider2D> Statics {
      get {
        var map = _source.Map;
        return map == null || map.StaticColliders == null ? new List<MapStaticCollider2D>() : map.StaticColliders;
      }
    }

    List<PhysicsBody> CollectBodies() {
      _bodies.Clear();
      _source.CollectPhysicsBodies(_bodies);
      return _bodies;
    }

    /// <summary>
    /// Moves each enabled body by Velocity * dt and damps its velocity by its material's Drag
    /// (to zero once slow). Then, per body, each static it overlaps is reported and, when both
    /// are solid, the body is pushed out of it; last, each overlapping pair of bodies is reported
    /// with the normal pointing from a to b. A contact is a trigger when either side is one.
    /// </summary>
    public void Update(FP deltaTime, IContactCallbacks callbacks) {
      var bodies = new List<PhysicsBody>(CollectBodies());
      var statics = Statics;

      foreach (var body in bodies) {
        var b = body.DynamicBody;
        if (!b->Enabled)
          continue;
        body.Transform2D->Position += b->Velocity * deltaTime;
        var material = DB.FindAsset<PhysicsMaterial>(b->MaterialId);
        if (material != null) {
          b->Velocity = b->Velocity * FP.Max(FP._0, FP._1 - material.Drag * deltaTime);
          if (b->Velocity.Magnitude < FP._0_01)
            b->Velocity = FPVector2.Zero;
        }
      }

      foreach (var body in bodies) {
        for (int i = 0; i < statics.Count; ++i) {
          if (!body.DynamicBody->Enabled)
            break;
          var collider = statics[i];
          FPVector2 point, normal;
          FP depth;
          if (!Penetration(collider, body.Transform2D->Position, body.DynamicBody->Radius, out point, out normal, out depth))
            continue;
          var isTrigger = collider.IsTrigger || body.DynamicBody->IsTrigger;
          if (!isTrigger)
            body.Transform2D->Position += normal * depth;
          callbacks.OnStaticContact(body, collider, point, normal, isTrigger);
        }
      }

      for (int i = 0; i < bodies.Count; ++i) {
        for (int j = i + 1; j < bodies.Count; ++j) {
          var a = bodies[i];
          var b = bodies[j];
          if (!a.DynamicBody->Enabled || !b.DynamicBody->Enabled)
            continue;
          var delta = b.Transform2D->Position - a.Transform2D->Position;
          if (delta.Magnitude >= a.DynamicBody->Radius + b.DynamicBody->Radius)
            continue;
          var normal = delta.Magnitude.RawValue == 0 ? FPVector2.Up : delta.Normalized;
          var point = a.Transform2D->Position + normal * a.DynamicBody->Radius;
          callbacks.OnDynamicContact(a, b, point, normal, a.DynamicBody->IsTrigger || b.DynamicBody->IsTrigger);
        }
      }
    }

    /// <summary>
    /// Statics (triggers too) and, unless excluded, enabled bodies that overlap the circle.
    /// Point is the shape's point nearest the center; Normal points from the shape to the center.
    /// </summary>
    public DynamicHits OverlapCircle(FPVector2 center, FP radius, OverlapOptions options = OverlapOptions.None) {
      var hits = new DynamicHits();
      foreach (var collider in Statics) {
        FPVector2 point, normal;
        FP depth;
        if (Penetration(collider, center, radius, out point, out normal, out depth))
          hits.Add(new DynamicHit { StaticData = collider, Point = point, Normal = normal }, FP._0);
      }
      if (options != OverlapOptions.ExcludeDynamics) {
        foreach (var body in CollectBodies()) {
          if (!body.DynamicBody->Enabled)
            continue;
          var delta = center - body.Transform2D->Position;
          if (delta.Magnitude >= radius + body.DynamicBody->Radius)
            continue;
          var normal = delta.Magnitude.RawValue == 0 ? FPVector2.Up : delta.Normalized;
          hits.Add(new DynamicHit { Entity = body.Entity, Point = body.Transform2D->Position + normal * body.DynamicBody->Radius, Normal = normal }, FP._0);
        }
      }
      return hits;
    }

    /// <summary>
    /// Every shape the segment enters, nearest first. Point is where the segment enters it (the
    /// start when it starts inside); Normal is the surface normal there.
    /// </summary>
    public DynamicHits Linecast(FPVector2 start, FPVector2 end, LinecastOptions options = LinecastOptions.None) {
      var hits = new DynamicHits();
      var length = (end - start).Magnitude;
      var dir = (end - start).Normalized;
      foreach (var collider in Statics) {
        FP t;
        FPVector2 normal;
        var hit = collider.HalfExtents.X.RawValue != 0 || collider.HalfExtents.Y.RawValue != 0
          ? SegmentBox(start, dir, length, collider.Position, collider.HalfExtents, out t, out normal)
          : SegmentCircle(start, dir, length, collider.Position, collider.Radius, out t, out normal);
        if (hit)
          hits.Add(new DynamicHit { StaticData = collider, Point = start + dir * t, Normal = normal }, t);
      }
      if (options != LinecastOptions.ExludeDynamics) {
        foreach (var body in CollectBodies()) {
          FP t;
          FPVector2 normal;
          if (body.DynamicBody->Enabled && SegmentCircle(start, dir, length, body.Transform2D->Position, body.DynamicBody->Radius, out t, out normal))
            hits.Add(new DynamicHit { Entity = body.Entity, Point = start + dir * t, Normal = normal }, t);
        }
      }
      hits.SortByDistance();
      return hits;
    }

    public DynamicHits Raycast(FPVector2 origin, FPVector2 direction, FP distance) {
      return Linecast(origin, origin + direction.Normalized * distance);
    }

    /// <summary>
    /// Whether a circle overlaps the static; if so the static's surface point nearest the circle,
    /// the normal out of the static and how deep the circle is in.
    /// </summary>
    static bool Penetration(MapStaticCollider2D collider, FPVector2 center, FP radius, out FPVector2 point, out FPVector2 normal, out FP depth) {
      var he = collider.HalfExtents;
      var c = collider.Position;
      if (he.X.RawValue == 0 && he.Y.RawValue == 0) {
        var delta = center - c;
        var distance = delta.Magnitude;
        normal = distance.RawValue == 0 ? FPVector2.Up : delta.Normalized;
        point = c + normal * collider.Radius;
        depth = collider.Radius + radius - distance;
        return depth > 0;
      }
      var closest = new FPVector2(Clamp(center.X, c.X - he.X, c.X + he.X), Clamp(center.Y, c.Y - he.Y, c.Y + he.Y));
      if (closest.X != center.X || closest.Y != center.Y) {
        var delta = center - closest;
        point = closest;
        normal = delta.Normalized;
        depth = radius - delta.Magnitude;
        return depth > 0;
      }
      // The center is inside the box: leave through the nearest face.
      var right = c.X + he.X - center.X;
      var left = center.X - (c.X - he.X);
      var top = c.Y + he.Y - center.Y;
      var bottom = center.Y - (c.Y - he.Y);
      var least = FP.Min(FP.Min(right, left), FP.Min(top, bottom));
      if (least == right) { normal = FPVector2.Right; point = new FPVector2(c.X + he.X, center.Y); }
      else if (least == left) { normal = -FPVector2.Right; point = new FPVector2(c.X - he.X, center.Y); }
      else if (least == top) { normal = FPVector2.Up; point = new FPVector2(center.X, c.Y + he.Y); }
      else { normal = -FPVector2.Up; point = new FPVector2(center.X, c.Y - he.Y); }
      depth = least + radius;
      return true;
    }

    static FP Clamp(FP v, FP min, FP max) { return FP.Max(min, FP.Min(max, v)); }

    /// <summary>
    /// Distance along dir (unit) from start to where the segment enters the circle.
    /// </summary>
    static bool SegmentCircle(FPVector2 start, FPVector2 dir, FP length, FPVector2 center, FP radius, out FP t, out FPVector2 normal) {
      t = FP._0;
      normal = FPVector2.Zero;
      var toCenter = center - start;
      if (toCenter.Magnitude < radius) {
        normal = toCenter.Magnitude.RawValue == 0 ? -dir : -toCenter.Normalized;
        return true;
      }
      var along = FPVector2.Dot(toCenter, dir);
      var off = FPVector2.Distance(start + dir * along, center);
      if (along < 0 || off >= radius)
        return false;
      t = along - FP.Sqrt(radius * radius - off * off);
      if (t > length)
        return false;
      normal = (start + dir * t - center).Normalized;
      return true;
    }

    /// <summary>
    /// Slab test: distance along dir (unit) from start to where the segment enters the box.
    /// </summary>
    static bool SegmentBox(FPVector2 start, FPVector2 dir, FP length, FPVector2 center, FPVector2 halfExtents, out FP t, out FPVector2 normal) {
      var enter = FP.FromRaw(long.MinValue / 2);
      var exit = FP.FromRaw(long.MaxValue / 2);
      normal = -dir;
      for (int axis = 0; axis < 2; ++axis) {
        var s = axis == 0 ? start.X : start.Y;
        var d = axis == 0 ? dir.X : dir.Y;
        var c = axis == 0 ? center.X : center.Y;
        var h = axis == 0 ? halfExtents.X : halfExtents.Y;
        var axisNormal = axis == 0 ? FPVector2.Right : FPVector2.Up;
        if (d.RawValue == 0) {
          if (s <= c - h || s >= c + h) {
            t = FP._0;
            return false;
          }
          continue;
        }
        var near = (c - h - s) / d;
        var far = (c + h - s) / d;
        var nearNormal = -axisNormal;
        if (near > far) {
          var swap = near; near = far; far = swap;
          nearNormal = axisNormal;
        }
        if (near > enter) { enter = near; normal = nearNormal; }
        if (far < exit) exit = far;
      }
      t = FP.Max(enter, FP._0);
      if (enter < 0)
        normal = -dir;
      return enter < exit && exit > 0 && enter <= length;
    }
  }
}

namespace Quantum {
  /// <summary>
  /// Entity is null for a static hit; StaticData is null for a body hit.
  /// </summary>
  public unsafe struct DynamicHit {
    public void* Entity;
    public MapStaticCollider2D StaticData;
    public FPVector2 Point;
    public FPVector2 Normal;
  }

  public sealed class DynamicHits : IDisposable {
    readonly List<DynamicHit> _hits = new List<DynamicHit>();
    readonly List<FP> _distances = new List<FP>();

    public int Count { get { return _hits.Count; } }
    public DynamicHit this[int i] { get { return _hits[i]; } }

    internal void Add(DynamicHit hit, FP distance) {
      _hits.Add(hit);
      _distances.Add(distance);
    }

    /// <summary>
    /// Stable: hits at the same distance keep their order (statics before bodies).
    /// </summary>
    internal void SortByDistance() {
      var order = new int[_hits.Count];
      for (int i = 0; i < order.Length; ++i) order[i] = i;
      Array.Sort(order, (x, y) => {
        var c = _distances[x].CompareTo(_distances[y]);
        return c != 0 ? c : x.CompareTo(y);
      });
      var sorted = new List<DynamicHit>();
      foreach (var i in order) sorted.Add(_hits[i]);
      _hits.Clear();
      _hits.AddRange(sorted);
    }

    public void Dispose() {
      _hits.Clear();
      _distances.Clear();
    }
  }

  /// <summary>
  /// Only held by the frame; nothing is simulated in 3D.
  /// </summary>
  public class DynamicScene3D {
  }
}
