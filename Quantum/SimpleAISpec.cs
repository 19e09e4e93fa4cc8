using System.Collections.Generic;

namespace Quantum
{
  /// <summary>
  /// Asset that holds the pool of AI identity entries.
  /// </summary>
  [System.Serializable]
  public class SimpleAISpec : AISpec
  {
    /// <summary>
    /// Represents a list of character profiles.
    /// </summary>
    public List<AIData> BaseInfo;
  }

  /// <summary>
  /// One name and country code pair that an AI-controlled character can show.
  /// </summary>
  [System.Serializable]
  public class AIData {
    /// <summary>
    /// The character name available.
    /// </summary>
    public string Name;
    /// <summary>
    /// The character country code.
    /// </summary>
    public string CountryCode;
  }
}
