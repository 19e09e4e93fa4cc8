using Photon.Deterministic;
using System;

namespace Quantum
{
  /// <summary>
  /// The `AISpec` class is an abstract base class for defining AI profiles for characters.
  /// </summary>
  [Serializable]
  public abstract class AISpec : AssetObject
  {
  }
}
