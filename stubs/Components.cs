// Stand-in for the engine: the engine's components and input button.
using System;
using System.Collections.Generic;
using Photon.Deterministic;

namespace Quantum {
  /// <summary>
  /// Rotation in radians, counter-clockwise; 0 faces Up.
  /// </summary>
  [Serializable]
  public struct Transform2D {
    public FPVector2 Position;
    public FP Rotation;
  }

  /// <summary>
  /// A circle body. The material is held by its asset Id.
  /// </summary>
  [Serializable]
  public struct DynamicBody {
    public FPVector2 Velocity;
    public bool Enabled;
    public bool IsTrigger;
    public FP Mass;
    public FP Radius;
    public int MaterialId;

    /// <summary>
    /// Takes the shape's radius, the mass (default or 0 means 1) and the material, and enables
    /// the body. Velocity and IsTrigger are left as they are.
    /// </summary>
    public void InitDynamic(DynamicShapeConfig shape, FP mass = default(FP), PhysicsMaterial material = null) {
      Radius = shape.CircleRadius;
      Mass = mass.RawValue == 0 ? FP._1 : mass;
      MaterialId = material == null ? 0 : material.Id;
      Enabled = true;
    }

    public void AddLinearImpulse(FPVector2 impulse) {
      Velocity = Velocity + impulse / Mass;
    }

    public Shape2D GetShape() {
      return new Shape2D { BroadRadius = Radius };
    }
  }

  /// <summary>
  /// Walks only while IsActive and _active. The config is held by its asset Id.
  /// </summary>
  [Serializable]
  public struct NavMeshAgent {
    public bool IsActive;
    public bool _active;
    public FPVector2 Target;
    int _agentConfigId;

    public NavMeshAgentConfig AgentConfig {
      get { return DB.FindAsset<NavMeshAgentConfig>(_agentConfigId); }
      set { _agentConfigId = value == null ? 0 : value.Id; }
    }

    public void SetTarget(FPVector2 target) {
      Target = target;
      IsActive = true;
      _active = true;
    }
  }

  /// <summary>
  /// The prefab name is held as an int: a 32-bit FNV-1a hash of the name (the same in every
  /// process), looked up in a process-wide table. 0 is no name.
  /// </summary>
  [Serializable]
  public struct Prefab {
    static readonly Dictionary<int, string> _names = new Dictionary<int, string>();
    int _id;

    public string Current {
      get {
        if (_id == 0)
          return null;
        lock (_names) {
          return _names[_id];
        }
      }
      set {
        if (value == null) {
          _id = 0;
          return;
        }
        var hash = 2166136261u;
        foreach (var c in value)
          hash = (hash ^ c) * 16777619u;
        _id = (int)hash;
        lock (_names) {
          _names[_id] = value;
        }
      }
    }
  }

  /// <summary>
  /// A button's state with edge detection. WasPressed: down now and not down at the end of the
  /// previous frame; several updates in one frame keep comparing with that previous frame.
  /// </summary>
  [Serializable]
  public struct Button {
    bool _down;
    bool _previousDown;
    int _frame;

    public bool IsDown { get { return _down; } }
    public bool WasPressed { get { return _down && !_previousDown; } }

    public Button Update(int frameNumber, bool down) {
      var result = this;
      if (frameNumber != _frame) {
        result._previousDown = _down;
        result._frame = frameNumber;
      }
      result._down = down;
      return result;
    }

    public static implicit operator bool(Button button) { return button._down; }

    public static implicit operator Button(bool down) {
      var button = new Button();
      button._down = down;
      return button;
    }
  }
}
