/*
 * Asset object holding two Spawner arrays: PlayerSpawners and PowerupSpawners.
 */
using Photon.Deterministic;

namespace Quantum
{
  [System.Serializable]
  public class SpawnersData : AssetObject
  {
    public Spawner[] PlayerSpawners;
    public Spawner[] PowerupSpawners;
  }
}
