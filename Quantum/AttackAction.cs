using Photon.Deterministic;

namespace Quantum {
  /// <summary>
  /// This class defines the AttackAction state for the FSM system, representing an abilities-based attack state in the finite state machine (FSM) hierarchy. This state is responsible for managing the AttackAction of the entity,
  /// including their abilities-based.
  /// </summary>
  [System.Serializable]
  public class AttackAction : Action {
    /// <summary>
    /// Called when the AttackAction action is initially performed, it resets the 'LastHitTarget' field in the character's data. This is to ensure that the AttackAction action doesn't end up targeting the last hit target
    /// from a previous engagement.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    public override unsafe void BeginActing(Frame f, Character* character) {
      // Reset last hit target
      character->LastHitTarget = EntityRefCharacter.None;
    }

    /// <summary>
    /// When the AttackAction action is being used, it carries out an ability-based attack towards the closest character. This is achieved by identifying the closest character, and then using a random ability from the
    /// character's list of abilities.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    public override unsafe void Act(Frame f, Character* character) {
      // Runs every tick while the state is active; PerformAttack itself gates on the picked
      // socket's cooldown, so most ticks do nothing.
      PerformAttack(f, character);
    }

    /// <summary>
    /// Gets a random ability from the character's abilities, checks its cooldown status, and performs the ability if the cooldown allows. If the ability type doesn't match any defined, no action is taken.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character's data.</param>
    private unsafe void PerformAttack(Frame f, Character* character) {
      // Retrieve the character data from its entity reference
      CharacterSpec characterSpec = character->CharacterSpec;

      // Determine the index of a random ability of the character
      int randomAbilityIndex = f.RNG->Next(0, character->Abilities.AbilitySocketsSize);
      // The index is drawn from 0 to 3 inclusive, so exactly four sockets are read; a character
      // with fewer populated sockets would index past its abilities.
      var randomAbility = character->Abilities.AbilitySockets[randomAbilityIndex];

      // If the selected random ability is off cooldown
      if (randomAbility->CooldownTimeLeft <= FP._0) {
        // Each tick draws only one socket at random; if that one is on cooldown the tick is spent,
        // even when another socket is ready.
        bool abilityUsed = false;
        // Dispatch compares the exact runtime type, so a subclass of one of these form specs
        // matches no branch and is never used.
        var abilityForm = randomAbility->AbilitySpec.AbilityFormSpec.Instance.GetType();

        // Invoke the appropriate method based on the type of the ability
        if (abilityForm == typeof(ProjectileFormSpec)) {
          abilityUsed = UseProjectileAbility(f, character, randomAbilityIndex);
        } else if (abilityForm == typeof(AreaOfEffectFormSpec)) {
          abilityUsed = UseAoEAbility(f, character, randomAbilityIndex);
        } else if (abilityForm == typeof(DirectFormSpec)) {
          abilityUsed = UseDirectAbility(f, character, randomAbilityIndex);
        }

        // CastDelay is set only when the helper reports a cast; an out-of-range AoE or direct
        // ability leaves it untouched, so the next tick may try again.
        if (abilityUsed)
        {
          // Three units of delay after a cast; CastingRestDecision reads this field and treats any
          // value of zero or more as resting.
          character->CastDelay = FP._3;
        }
      }
    }

    /// <summary>
    /// Uses a ProjectileAbility on the character's last hit target or the closest character if no last hit target. After it, generates a specific signal for an ability projectile towards that target.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character using the ability.</param>
    /// <param name="abilityIndex">The index of the projectile ability in the character's abilities.</param>
    private unsafe bool UseProjectileAbility(Frame f, Character* character, int abilityIndex) {
      // Determine the target of the projectile - either the last hit target or the closest character
      Character* abilityTarget = null;

      // A stored last-hit target takes priority over proximity, so the character keeps firing at
      // whoever it last hit.
      if (character->LastHitTarget != EntityRefCharacter.None) {
        abilityTarget = f.GetCharacter(character->LastHitTarget);
      } else {
        FP distance;
        // Null when no other character lives; nothing is fired then.
        abilityTarget = FSMHelper.GetClosestCharacter(f, character, out distance);
      }

      // Unlike the AoE and direct paths, no range check is made here, so projectiles are fired at
      // any distance and this method reports success whenever there is a target.
      if (abilityTarget == null)
        return false;
      f.Signals.UseAbility(abilityIndex, character, abilityTarget, abilityTarget->Transform2D.Position);

      return true;
    }

    /// <summary>
    /// Uses an ability with AoE form on the closest enemy or targeted ally, based on its targeting type. If no ability target, selects the character. After determining the target, it sends a signal indicating the use of an ability.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character that's using the ability.</param>
    /// <param name="abilityIndex">The index of the ability in the character's abilities list.</param>
    private unsafe bool UseAoEAbility(Frame f, Character* character, int abilityIndex) {
      // Determine the target of the AoE ability - depending on the ability's targeting type
      Character* abilityTarget = null;
      // Same socket the caller picked; abilityIndex must stay in the 0 to 3 range used there.
      AbilitySocket* ability = character->Abilities.AbilitySockets[abilityIndex];

      // Self, ally and team abilities are centred on the caster, so the range check below compares
      // against zero distance and always passes for them.
      if (ability->AbilitySpec.Target == AbilityTarget.Self || ability->AbilitySpec.Target == AbilityTarget.Ally || ability->AbilitySpec.Target == AbilityTarget.Team) {
        abilityTarget = character;
      } else {
        if (character->LastHitTarget != EntityRefCharacter.None) {
          abilityTarget = f.GetCharacter(character->LastHitTarget);
        } else {
          FP distance;
          abilityTarget = FSMHelper.GetClosestCharacter(f, character, out distance);
        }
      }
      
      // A negative return leaves CastDelay unchanged in the caller; the cooldown is not consumed
      // because no signal is raised.
      if (abilityTarget == null || ability->AbilitySpec.Range < FSMHelper.Distance(character, abilityTarget))
        return false;

      // The target's current position is passed as the aim point, so the AoE lands where the
      // target stands on this tick.
      f.Signals.UseAbility(abilityIndex, character, abilityTarget, abilityTarget->Transform2D.Position);

      return true;
    }

    /// <summary>
    /// Uses a direct ability on a target determined by the ability's targeting type. If the targeting type is self, ally or team the target is the caster. Otherwise, sends a signal to use the ability.
    /// </summary>
    /// <param name="f">The game frame.</param>
    /// <param name="character">The character using the ability.</param>
    /// <param name="abilityIndex">The index of the ability in the characters ability list.</param>
    private unsafe bool UseDirectAbility(Frame f, Character* character, int abilityIndex) {
      // Determine the target of the direct ability - depending on the ability's targeting type
      Character* abilityTarget = null;
      // Same socket the caller picked; abilityIndex must stay in the 0 to 3 range used there.
      AbilitySocket* ability = character->Abilities.AbilitySockets[abilityIndex];

      // Support targeting resolves to the caster, so the ability is applied to the character
      // itself.
      if (ability->AbilitySpec.Target == AbilityTarget.Self || ability->AbilitySpec.Target == AbilityTarget.Ally || ability->AbilitySpec.Target == AbilityTarget.Team) {
        abilityTarget = character;
      } else {
        if (character->LastHitTarget != EntityRefCharacter.None) {
          abilityTarget = f.GetCharacter(character->LastHitTarget);
        } else {
          FP distance;
          abilityTarget = FSMHelper.GetClosestCharacter(f, character, out distance);
        }
      }

      // Range is compared inclusively: a target at exactly Range distance is still hit.
      if (abilityTarget == null || ability->AbilitySpec.Range < FSMHelper.Distance(character, abilityTarget))
        return false;

      // The signal carries both the target pointer and its position, so handlers can use either.
      f.Signals.UseAbility(abilityIndex, character, abilityTarget, abilityTarget->Transform2D.Position);

      return true;
    }
  }
}
