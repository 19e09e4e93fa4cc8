/*
 * Declares two physics systems: an obsolete one whose update does nothing, and a pre-step system
 * that adds nothing to its base class.
 */
using System;
using System.Runtime.CompilerServices;
using Quantum;
using Quantum.Profiling;
using Physics2D = Quantum.Physics2D;

namespace Quantum.Core {

  [Obsolete("PhysicsSystemPost is not used anymore, remove this reference from SystemSetup.cs")]
  public unsafe class PhysicsSystemPost : SystemBase {
    public override void Update(Frame f) {
    }
  }

  public unsafe class PhysicsSystemPre : PhysicsSystemBase {
  }
}
