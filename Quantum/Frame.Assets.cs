/*
 * Declares the asset references and links the simulation stores, the asset and config classes, and
 * the conversion of player data to bytes. Asset refs are unmanaged structs holding only an Int32
 * id, so they can sit in frame memory, and they resolve through DB.FindAsset on every read. Links
 * hold a guid string and resolve the same way. An explicit cast turns a link into a ref by
 * resolving the guid to the asset and then taking its id. RuntimePlayer uses one Serialize method
 * for both reading and writing, so its byte layout is the order in which that method visits the
 * fields.
 */
using System;
using System.Collections.Generic;
using Photon.Deterministic;

#pragma warning disable 1591

namespace Quantum {

  /// <summary>
  ///    auto generated
  /// </summary>

  #region Asset refs (unmanaged, kept in frame memory by asset id)

  public struct AssetRefMap {
    /// <summary>
    /// The Asset setter stores 0 here when given a null asset.
    /// </summary>
    public Int32 Id;
    /// <summary>
    /// Each read is a fresh lookup by id. The struct holds no object, so copying a ref copies only
    /// the number.
    /// </summary>
    public Map Asset { get { return DB.FindAsset<Map>(Id); } set { Id = value == null ? 0 : value.Id; } }
    /// <summary>
    /// Lets a Map be assigned wherever an AssetRefMap is expected, going through the Asset setter.
    /// </summary>
    public static implicit operator AssetRefMap(Map value) { return new AssetRefMap { Asset = value }; }
  }

  public struct AssetRefCharacterSpec {
    public Int32 Id;
    public CharacterSpec Asset { get { return DB.FindAsset<CharacterSpec>(Id); } set { Id = value == null ? 0 : value.Id; } }
    public static implicit operator AssetRefCharacterSpec(CharacterSpec value) { return new AssetRefCharacterSpec { Asset = value }; }
  }

  public struct AssetRefState {
    public Int32 Id;
    public State Asset { get { return DB.FindAsset<State>(Id); } set { Id = value == null ? 0 : value.Id; } }
    public static implicit operator AssetRefState(State value) { return new AssetRefState { Asset = value }; }
  }

  public struct AssetRefBuffSpec {
    public Int32 Id;
    public BuffSpec Asset { get { return DB.FindAsset<BuffSpec>(Id); } set { Id = value == null ? 0 : value.Id; } }
    public static implicit operator AssetRefBuffSpec(BuffSpec value) { return new AssetRefBuffSpec { Asset = value }; }
  }

  public struct AssetRefAbilitySpec {
    public Int32 Id;
    public AbilitySpec Asset { get { return DB.FindAsset<AbilitySpec>(Id); } set { Id = value == null ? 0 : value.Id; } }
    public static implicit operator AssetRefAbilitySpec(AbilitySpec value) { return new AssetRefAbilitySpec { Asset = value }; }
  }

  public struct AssetRefAbilityFormSpec {
    public Int32 Id;
    public AbilityFormSpec Asset { get { return DB.FindAsset<AbilityFormSpec>(Id); } set { Id = value == null ? 0 : value.Id; } }
    public static implicit operator AssetRefAbilityFormSpec(AbilityFormSpec value) { return new AssetRefAbilityFormSpec { Asset = value }; }
  }

  public struct AssetRefCharacterStatistic {
    public Int32 Id;
    public CharacterStatistic Asset { get { return DB.FindAsset<CharacterStatistic>(Id); } set { Id = value == null ? 0 : value.Id; } }
    public static implicit operator AssetRefCharacterStatistic(CharacterStatistic value) { return new AssetRefCharacterStatistic { Asset = value }; }
  }

  #endregion

  #region Asset links (held by assets and configs, by guid)

  [Serializable]
  public struct StateLink {
    public String Guid;
    /// <summary>
    /// Nothing is cached, so each access repeats the lookup by guid.
    /// </summary>
    public State Instance { get { return DB.FindAsset<State>(Guid); } }
    public static implicit operator State(StateLink value) { return value.Instance; }
    /// <summary>
    /// Resolves the guid to the State, then converts it through AssetRefState's implicit operator
    /// to take its id. A null result yields a ref with id 0.
    /// </summary>
    public static explicit operator AssetRefState(StateLink value) { return value.Instance; }
  }

  [Serializable]
  public struct ActionLink {
    public String Guid;
    public Action Instance { get { return DB.FindAsset<Action>(Guid); } }
    /// <summary>
    /// Action, Decision and NavMeshAgentConfig links convert only to their asset, because this file
    /// declares no ref struct for those types.
    /// </summary>
    public static implicit operator Action(ActionLink value) { return value.Instance; }
  }

  [Serializable]
  public struct DecisionLink {
    public String Guid;
    public Decision Instance { get { return DB.FindAsset<Decision>(Guid); } }
    public static implicit operator Decision(DecisionLink value) { return value.Instance; }
  }

  [Serializable]
  public struct NavMeshAgentConfigLink {
    public String Guid;
    public NavMeshAgentConfig Instance { get { return DB.FindAsset<NavMeshAgentConfig>(Guid); } }
    public static implicit operator NavMeshAgentConfig(NavMeshAgentConfigLink value) { return value.Instance; }
  }

  [Serializable]
  public struct BuffSpecLink {
    public String Guid;
    public BuffSpec Instance { get { return DB.FindAsset<BuffSpec>(Guid); } }
    public static implicit operator BuffSpec(BuffSpecLink value) { return value.Instance; }
    public static explicit operator AssetRefBuffSpec(BuffSpecLink value) { return value.Instance; }
  }

  [Serializable]
  public struct AbilityEffectSpecLink {
    public String Guid;
    public AbilityEffectSpec Instance { get { return DB.FindAsset<AbilityEffectSpec>(Guid); } }
    public static implicit operator AbilityEffectSpec(AbilityEffectSpecLink value) { return value.Instance; }
  }

  [Serializable]
  public struct AbilityFormSpecLink {
    public String Guid;
    public AbilityFormSpec Instance { get { return DB.FindAsset<AbilityFormSpec>(Guid); } }
    public static implicit operator AbilityFormSpec(AbilityFormSpecLink value) { return value.Instance; }
    public static explicit operator AssetRefAbilityFormSpec(AbilityFormSpecLink value) { return value.Instance; }
  }

  [Serializable]
  public struct AbilitySpecLink {
    public String Guid;
    public AbilitySpec Instance { get { return DB.FindAsset<AbilitySpec>(Guid); } }
    public static implicit operator AbilitySpec(AbilitySpecLink value) { return value.Instance; }
    public static explicit operator AssetRefAbilitySpec(AbilitySpecLink value) { return value.Instance; }
  }

  [Serializable]
  public struct CharacterAbilityLink {
    public String Guid;
    public CharacterAbility Instance { get { return DB.FindAsset<CharacterAbility>(Guid); } }
    public static implicit operator CharacterAbility(CharacterAbilityLink value) { return value.Instance; }
  }

  [Serializable]
  public struct CharacterStatisticLink {
    public String Guid;
    public CharacterStatistic Instance { get { return DB.FindAsset<CharacterStatistic>(Guid); } }
    public static implicit operator CharacterStatistic(CharacterStatisticLink value) { return value.Instance; }
    public static explicit operator AssetRefCharacterStatistic(CharacterStatisticLink value) { return value.Instance; }
  }

  [Serializable]
  public struct MapLink {
    public String Guid;
    public Map Instance { get { return DB.FindAsset<Map>(Guid); } }
    public static implicit operator Map(MapLink value) { return value.Instance; }
    public static explicit operator AssetRefMap(MapLink value) { return value.Instance; }
  }

  #endregion

  #region Assets and configs

  /// <summary>
  /// A character's base stats and attributes; MainResourceName is the stat abilities consume.
  /// </summary>
  [Serializable]
  public class CharacterStatistic : AssetObject {
    /// <summary>
    /// One entry per stat and per attribute, each giving its starting value.
    /// </summary>
    public List<StatData> BaseStats;
    public List<AttributeData> BaseAttributes;
    /// <summary>
    /// AbilitySystem takes each ability's resource cost from the stat this names.
    /// </summary>
    public StatName MainResourceName;
  }

  [Serializable]
  public class StatData {
    public StatName StatName;
    public FP BaseValue;
    public Boolean IsVital;
  }

  [Serializable]
  public class AttributeData {
    public AttributeName AttributeName;
    public FP BaseValue;
  }

  /// <summary>
  /// A player's data, sent once as raw RPC bytes; the links travel by guid.
  /// </summary>
  [Serializable]
  public partial class RuntimePlayer {
    /// <summary>
    /// CharacterSystem gives the player's new character this team.
    /// </summary>
    public Int32 Team;
    public Int32 Level;
    public Int32 Point;
    /// <summary>
    /// CharacterSystem copies the global cooldown and one ability per socket from this asset when
    /// it creates the character.
    /// </summary>
    public CharacterAbilityLink CharacterAbility;
    public CharacterStatisticLink CharacterStatistic;

    /// <summary>
    /// Reads or writes, as the stream's flag says.
    /// </summary>
    public void Serialize(BitStream stream) {
      // Fields are visited in the same order for reading and writing. Changing that order, or
      // adding or removing a field, changes the byte layout, and bytes written in one layout are
      // misread in another.
      stream.Serialize(ref Team);
      stream.Serialize(ref Level);
      stream.Serialize(ref Point);
      // Only the guids of the links go into the bytes; the reading side resolves them against its
      // own asset database.
      stream.Serialize(ref CharacterAbility.Guid);
      stream.Serialize(ref CharacterStatistic.Guid);
    }

    public static RuntimePlayer FromByteArray(Byte[] data) {
      var stream = new BitStream(data);
      // Reading must be set before Serialize, so the same calls fill the new object instead of
      // writing it out.
      stream.Reading = true;
      var player = new RuntimePlayer();
      player.Serialize(stream);
      return player;
    }

    public static Byte[] ToByteArray(RuntimePlayer player) {
      var stream = new BitStream(1024);
      // Writing is set, so Serialize copies the fields into the stream; ToArray then returns what
      // was written.
      stream.Writing = true;
      player.Serialize(stream);
      return stream.ToArray();
    }
  }

  [Serializable]
  public partial class RuntimeConfig {
    public Boolean SpawnAI;
    /// <summary>
    /// Frame's constructor seeds the session random generator with this value, so equal seeds give
    /// the same sequence of draws.
    /// </summary>
    public Int32 Seed;
    public BuffSpecLink LavaDebuff;
    /// <summary>
    /// Frame's constructor resolves this link once and keeps the resulting Map.
    /// </summary>
    public MapLink Map;
  }

  #endregion
}
