/*
 * Steps the frame's animator updater once per update by the frame's delta time.
 */
using System.Runtime.CompilerServices;
using Quantum;
using Quantum.Profiling;

namespace Quantum.Core {
  public unsafe class AnimatorSystem : SystemBase {

    public override void Update(Frame f) {
      f.AnimatorUpdater.Update(f.DeltaTime);
    }
  }
}
