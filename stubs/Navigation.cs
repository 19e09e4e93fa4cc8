// Stand-in for the engine: nav agents that walk straight to their target, and the animator updater.
using System;
using System.Collections.Generic;
using Photon.Deterministic;

namespace Quantum {
  public unsafe interface INavMeshAgentSource {
    void CollectNavMeshAgents(List<NavMeshUpdater.NavMeshEntity> agents);
  }

  public interface INavMeshCallbacks {
    void OnTargetReached(NavMeshUpdater.NavMeshEntity e);
  }

  /// <summary>
  /// No path finding: an agent walks in a straight line, ignoring the nav mesh and obstacles.
  /// </summary>
  public unsafe class NavMeshUpdater {
    /// <summary>
    /// Agents stop within this distance even when their StoppingDistance is smaller.
    /// </summary>
    static readonly FP MinStoppingDistance = FP._0_01;

    public unsafe struct NavMeshEntity {
      public void* Entity;
      public Transform2D* Transform2D;
      public NavMeshAgent* Agent;
    }

    readonly INavMeshAgentSource _source;
    readonly List<NavMeshEntity> _agents = new List<NavMeshEntity>();

    public NavMeshUpdater(INavMeshAgentSource source) {
      _source = source;
    }

    /// <summary>
    /// Each agent with IsActive and _active steps toward its Target by AgentConfig.Speed * dt
    /// (never past it) and turns to face its step (0 = Up). Within the stopping distance it stops
    /// (_active = false) and is reported, in the same update it arrives.
    /// </summary>
    public void Update(FP deltaTime, int frameNumber, INavMeshCallbacks callbacks) {
      _agents.Clear();
      _source.CollectNavMeshAgents(_agents);
      foreach (var e in _agents) {
        var agent = e.Agent;
        if (!agent->IsActive || !agent->_active)
          continue;
        var config = agent->AgentConfig;
        var speed = config == null ? FP._0 : config.Speed;
        var stop = config == null ? MinStoppingDistance : FP.Max(config.StoppingDistance, MinStoppingDistance);

        var toTarget = agent->Target - e.Transform2D->Position;
        var distance = toTarget.Magnitude;
        if (distance > stop) {
          var dir = toTarget.Normalized;
          var step = FP.Min(speed * deltaTime, distance);
          e.Transform2D->Position += dir * step;
          e.Transform2D->Rotation = FPVector2.RadiansSigned(FPVector2.Up, dir);
          distance = distance - step;
        }
        if (distance <= stop) {
          agent->_active = false;
          callbacks.OnTargetReached(e);
        }
      }
    }
  }

  /// <summary>
  /// Nothing to animate.
  /// </summary>
  public class AnimatorUpdater {
    public void Update(FP deltaTime) {
    }
  }
}
