// Stand-in for the engine: asset base, asset database and the engine's own asset types.
using System;
using System.Collections.Generic;
using Photon.Deterministic;

namespace Quantum {
  [Serializable]
  public abstract class AssetObject {
    public string Guid;

    /// <summary>
    /// Given by DB.Add: 1, 2, 3, ... in the order of adding. 0 means not in the DB.
    /// </summary>
    public int Id { get; internal set; }
  }

  [Serializable]
  public struct AssetRef {
    public string Guid;
    public AssetObject Instance { get { return DB.FindAsset<AssetObject>(Guid); } }
  }

  /// <summary>
  /// The process-wide asset registry, by Guid and by Id.
  /// </summary>
  public static class DB {
    static readonly List<AssetObject> _byId = new List<AssetObject>();
    static readonly Dictionary<string, AssetObject> _byGuid = new Dictionary<string, AssetObject>();

    /// <summary>
    /// Gives the asset the next Id. A Guid that is null or already present throws.
    /// </summary>
    public static void Add(AssetObject asset) {
      _byGuid.Add(asset.Guid, asset);
      _byId.Add(asset);
      asset.Id = _byId.Count;
    }

    public static void Clear() {
      _byId.Clear();
      _byGuid.Clear();
    }

    public static T FindAsset<T>(string guid) where T : AssetObject {
      AssetObject asset;
      if (guid == null || !_byGuid.TryGetValue(guid, out asset))
        return null;
      return asset as T;
    }

    public static T FindAsset<T>(int id) where T : AssetObject {
      if (id <= 0 || id > _byId.Count)
        return null;
      return _byId[id - 1] as T;
    }
  }

  [Serializable]
  public class Map : AssetObject {
    public Dictionary<string, NavMesh> NavMeshes = new Dictionary<string, NavMesh>();
    public AssetRef UserAsset;
    public List<MapStaticCollider2D> StaticColliders = new List<MapStaticCollider2D>();
  }

  /// <summary>
  /// A circle of Radius, or an axis-aligned box when HalfExtents is not zero.
  /// </summary>
  [Serializable]
  public class MapStaticCollider2D {
    public FPVector2 Position;
    public FP Radius;
    public FPVector2 HalfExtents;
    public string Tag;
    public bool IsTrigger;
  }

  [Serializable]
  public class NavMesh {
    public string Name;
  }

  [Serializable]
  public class NavMeshAgentConfig : AssetObject {
    public FP Speed;
    public FP StoppingDistance;
  }

  /// <summary>
  /// Drag: the share of a body's velocity lost per second.
  /// </summary>
  [Serializable]
  public class PhysicsMaterial : AssetObject {
    public FP Drag;
  }

  [Serializable]
  public class SimulationConfig : AssetObject {
  }

  [Serializable]
  public class DynamicShapeConfig {
    public FP CircleRadius;
  }

  public struct Shape2D {
    public FP BroadRadius;
  }
}
