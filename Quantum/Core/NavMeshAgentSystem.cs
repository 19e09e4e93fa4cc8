/*
 * Advances the frame's navmesh agents each update and turns each target-reached callback from the
 * updater into a signal on that frame.
 */
using System.Runtime.CompilerServices;
using Quantum;
using Quantum.Profiling;
using Photon.Deterministic;

namespace Quantum.Core {
  public unsafe class NavMeshAgentSystem : SystemBase, INavMeshCallbacks {

    /// <summary>
    /// Holds the frame only while Update runs so the callback can raise signals, and is null
    /// otherwise.
    /// </summary>
    Frame _f;

    public void OnTargetReached(NavMeshUpdater.NavMeshEntity e) {
      _f.Signals.OnNavMeshTargetReached(e.Agent, e.Entity);
    }

    public override void Update(Frame f) {
      _f = f;
      Quantum.Profiler.Start("NavMeshAgent System");
      f.NavMeshUpdater.Update(f.DeltaTime, f.Number, this);
      Quantum.Profiler.End();
      _f = null;
    }
  }
}
