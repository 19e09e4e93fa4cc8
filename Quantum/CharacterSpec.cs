namespace Quantum
{
  /// <summary>
  /// Asset describing how a character is built: view prefab, physics shape, nav agent and first FSM
  /// state.
  /// </summary>
  [System.Serializable]
  public class CharacterSpec : AssetObject
  {
    /// <summary>
    /// The prefab name of the character.
    /// </summary>
    public string prefabName;
    /// <summary>
    /// Represents the shape configuration of the character's physics body.
    /// </summary>
    public DynamicShapeConfig shape;
    /// <summary>
    /// Represents the configuration of a navigation mesh agent.
    /// </summary>
    public NavMeshAgentConfigLink AgentConfig;
    /// <summary>
    /// Represents the initial state of a state machine.
    /// </summary>
    public StateLink InitialState;
  }
}
