/*
 * Drives a game character through a state machine of ActorState objects and connects it to its
 * combat, buff, movement and effect systems. SetupModel must run before Start: it creates the
 * pooled model, the state set and the floating text that Start, Update and every SetState call
 * read. Start caches the sibling components, subscribes to Destroyable events and enters "spawn"
 * or "idle". After that, commands such as MoveTo, Attack, Stun and ActivateAbility all go through
 * SetState, and each frame Update runs the current state's Process. FixedUpdate ticks the active
 * buffs and drops the ones that have ended.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Actor : MonoBehaviour
{
	public delegate void OnAttackHitDelegate(Targetable target, Actor sourceActor);
	public delegate void OnAbilityAttackHitDelegate(Targetable target, Actor sourceActor, Ability sourceAbility);
	public delegate void OnAbilityDelegate(Actor sourceActor, Ability sourceAbility);
	public delegate void OnActorSimpleDelegate(Actor actor);
	public delegate void OnCollectedHealthPotionDelegate(Actor actor, LootPotion loot);
	public delegate void OnActorDecoyExpiredDelegate(Actor actor, Targetable decoy);
	public delegate void OnActorFieldCreatedDelegate(Actor actor, Targetable field);

	public enum MoveResult
	{
		Fail,
		Moving,
		Arrived
	}

	/// <summary>
	/// These are bit flags: UpdateMoving tests each one with a bitwise AND, so callers can combine
	/// them with OR.
	/// </summary>
	public enum MoveFlag
	{
		None			  = 0,
		RequireLOS		  = 1 << 0, // abandons in-range if it cannot see the target
		IgnoreObstacles = 1 << 2,
	}

  /// <summary>
  /// Pairs an item slot with the offset accumulated for it. ApplyItemStatOffset keeps at most one
  /// entry per slot in these lists.
  /// </summary>
  public struct ItemStatOffset
  {
    public MelviNex.DataEntities.ItemSlotType m_slot;
    public float m_offset;
  }

	public int trapInstanceOffset = 0;

	/// <summary>
	/// Public multicast delegates that start as null, so whoever invokes one must check for null
	/// first.
	/// </summary>
	public OnAttackHitDelegate OnAttackHit = null;
	public OnAttackHitDelegate OnHitByAttack = null;
	public OnAttackHitDelegate OnCriticalHit = null;
	public OnAttackHitDelegate OnKill = null;
	public OnAbilityDelegate OnAbilityActivate = null;
	public OnAbilityDelegate OnAbilityBegin = null;
	public OnAbilityAttackHitDelegate OnAbilityAttackHit = null;
	public OnAbilityAttackHitDelegate OnHitByAbilityAttack = null;
	public OnAbilityDelegate OnAbilityDeactivate = null;
	public OnAbilityDelegate OnAddBuff = null;
	public OnAbilityDelegate OnRemoveBuff = null;
	public OnCollectedHealthPotionDelegate OnCollectedHealthPotion = null;
	public OnActorDecoyExpiredDelegate OnActorDecoyExpired = null;
	public OnActorFieldCreatedDelegate OnActorFieldCreated = null;

	/// <summary>
	/// Has a setter only. UpdateMoving restores this avoidance type whenever the IgnoreObstacles
	/// flag is not set.
	/// </summary>
	public ObstacleAvoidanceType DefaultObstacleAvoidanceType { set { m_defaultObstacleAvoidanceType = value; } }

	public Ability.Impulse LastAbilityImpulse { get; set; }

	public ActorStateSet StateSet { get { return m_stateSet; } }
	public Targetable LastEnemyTarget { get { return m_lastEnemyTarget; } set { m_lastEnemyTarget = value; } }
	public List<MelviNex.DataEntities.ModifierType> DifficultyModifiers { get { return difficultyModifiers; } set { difficultyModifiers = value; } }
	public bool ActorDissolveOnDeath { get { return mActorDissolveOnDeath; } set { mActorDissolveOnDeath = value; } }

	/// <summary>
	/// A category that was never registered through SetBuffCategoryTypeStackable counts as not
	/// stackable.
	/// </summary>
	public bool IsBuffStackable( MelviNex.DataEntities.BuffCategoryType buffCategory )
	{
		if ( !m_stackableBuffsTypes.ContainsKey( buffCategory ) )
		{
			return false;
		}

		return m_stackableBuffsTypes[ buffCategory ];
	}

	/// <summary>
	/// Inserts the category on first use and overwrites the stored value after that.
	/// </summary>
	public void SetBuffCategoryTypeStackable( MelviNex.DataEntities.BuffCategoryType buffCategory, bool stackable )
	{
		if ( m_stackableBuffsTypes.ContainsKey( buffCategory ) == false )
		{
			m_stackableBuffsTypes.Add( buffCategory, stackable );
		}
		else
		{
			m_stackableBuffsTypes[ buffCategory ] = stackable;
		}
	}

	public MelviNex.DataEntities.ActorType ActorType { get { return m_actorType; } set { m_actorType = value; } }
	public SpawnPoint SpawnPoint{ get{ return m_spawnPoint; } set{ m_spawnPoint = value; } }

	public Targetable Targetable { get; private set; }
	public Destroyable Destroyable { get; private set; }
	public ActorInventory Inventory { get; private set; }
	public ActorAbilities Abilities { get; private set; }
	public NavMeshAgent NavMeshAgent  { get; private set; }

	public EffectSet EffectSet  { get { return m_model.effects; } }
	public ActorModel Model { get { return m_model; } }
	public ActorState CurrentState { get { return m_currentState; } }
	public Targetable CurrentTarget { get { return m_currentTarget; } set { m_currentTarget = value; } }
	public Targetable GroundTarget { get { return m_groundTarget; } }
	/// <summary>
	/// Falls back from the live target to the ground target and then to the actor's own position.
	/// Unity's bool conversion makes destroyed objects count as missing too.
	/// </summary>
	public Vector3    TargetPosition { get { return CurrentTarget ? CurrentTarget.transform.position : ( GroundTarget ? GroundTarget.transform.position : transform.position ); } }

  /// <summary>
  /// These stats are assigned from float literals, so ModifiableFloat converts implicitly from
  /// float. The multipliers are read through .Value.
  /// </summary>
  public ModifiableFloat moveSpeed = 5.0f;
	public ModifiableFloat attackSpeed = 0.0f;
	public ModifiableFloat attackBaseDamage = 0.0f;
	public ModifiableFloat attackRandomDamage = 0.0f;
	public ModifiableFloat attackDamageMultiplier = 1.0f;
	public ModifiableFloat critChance = 0.0f;
	public ModifiableFloat critDamage = 2.0f;
	public ModifiableFloat headArmourValue = 0.0f;
	public ModifiableFloat torsoArmourValue = 0.0f;
	public ModifiableFloat legsArmourValue = 0.0f;
	public ModifiableFloat shieldArmourValue = 0.0f;
	public ModifiableFloat headArmourCoverage = 0.0f;
	public ModifiableFloat torsoArmourCoverage = 0.0f;
	public ModifiableFloat legsArmourCoverage = 0.0f;
	public ModifiableFloat shieldArmourCoverage = 0.0f;
  public ModifiableFloat stunDurationMultiplier = 1.0f;
	public ModifiableFloat knockbackDurationMultiplier = 1.0f;
	public ModifiableFloat confusionDurationMultiplier = 1.0f;
	public ModifiableFloat decoyDurationMultiplier = 1.0f;

  /// <summary>
  /// Per-slot offset lists that ApplyItemStatOffset updates and averages.
  /// </summary>
  public List<ItemStatOffset> attackSpeedOffsets = new List<ItemStatOffset>();
  public List<ItemStatOffset> attackBaseDamageOffsets = new List<ItemStatOffset>();
  public List<ItemStatOffset> attackRandomDamageOffsets = new List<ItemStatOffset>();

  /// <summary>
  /// The state queries below test the runtime type of the current state. IsAttacking treats any
  /// Ability as an active state.
  /// </summary>
  public bool IsIdle()
  {
    return CurrentState is ActorState_Idle;
  }

  public bool IsAttacking()
  {
    return CurrentState is Ability;
  }

  public bool IsDead()
  {
    return CurrentState is ActorState_Dead;
  }

  public void PlayAnim(string animName)
  {
    Model.PlayAnim(animName);
  }

  public bool IsInCombat
  {
    get
    {
      // Stays null until the first ResetCombatTimer call. For example, after a reset at t=10 this
      // reads true at 12.4 and false from 12.5 on.
      return m_lastCombatTime.HasValue && Time.time - m_lastCombatTime.Value < 2.5f /*seconds*/;
    }
  }

	////////////////////////////////////////////////////////////////
	// Commands
  public void SetIdle()
  {
    SetState("idle");
  }

  public void MoveTo(Vector3 position)
  {
		// Flattens the height before moving the shared ground target, so the move state always
		// heads for a point at y=0.
		position.y = 0;
    SetGroundTargetPosition(position);
		MoveTo(m_groundTarget);
  }

	public void MoveTo(Targetable target)
  {
		CurrentTarget = target;
    // This transition is not forced and may be refused, but CurrentTarget has already been
    // replaced either way.
    SetState("move");
  }

  /// <summary>
  /// Tries the auto abilities in list order and enters the first one whose transition succeeds. If
  /// none succeeds, the target is still stored but the state does not change.
  /// </summary>
  public void Attack(Targetable target)
  {
    if (target == null)
    {
      return;
    }
    if (!Targetable.CanAttack(target))
    {
      return;
    }
    CurrentTarget = target;
    foreach (Ability ability in Abilities.AutoAbilities)
    {
      if (SetState(ability))
      {
        break;
      }
    }
  }

  public void AttackHit(Targetable target, List<MelviNex.DataEntities.ModifierType> modifiers, Ability sourceAbility, bool isCollidable, Projectile projectilePrefab = null, string projectileNodeName = null)
  {
    if (projectilePrefab)
    {
      // Uses the named attach node, or the actor's own transform when no name is given.
      Transform projectileAttachNode = string.IsNullOrEmpty(projectileNodeName) ? transform : Model.FindAttachNode(projectileNodeName);
      // Takes the projectile from the pool, so its ability and hit flag are set again on every use
      // before it is fired.
      var projectile = PoolManager.Instance[projectilePrefab].Get(projectileAttachNode.position, projectileAttachNode.rotation) as Projectile;
      projectile.Ability = sourceAbility;
      projectile.IsAbilityHit = isCollidable;
      projectile.FireAt(target, modifiers, Targetable);
    }
    else
    {
      // On the direct-hit path, the impulse is stored on the target actor before CombatUtils
      // applies the hit. sourceAbility is dereferenced here, so it must not be null when the
      // target has an Actor.
      if (target.Actor != null)
      {
        target.Actor.LastAbilityImpulse = sourceAbility.GetImpulse(target);
      }
      CombatUtils.AttackHit(this, target, modifiers, sourceAbility, isCollidable);
    }
  }

	// if the actor is currently attacking, this will change the active target, in other cases
	// it just stores the target for the next auto attack
  public virtual Targetable SetTarget(Vector3 position)
	{
		SetGroundTargetPosition(position);
		return SetTarget(m_groundTarget);
	}
	// if the actor is currently attacking, this will change the active target, in other cases
	// it just stores the target for the next auto attack
	public virtual Targetable SetTarget( Targetable target )
	{
		// The current state decides which target is really kept, and CurrentTarget takes whatever
		// the state returns.
		CurrentTarget = CurrentState.SetTarget( target );
		return m_currentTarget;
	}

	////////////////////////////////////////////////////////////////
	// Queries

	public Ability GetActivatableAbilityForCategory( MelviNex.DataEntities.AbilityCategory category )
	{
		// Returns the first ability in the category that could be entered with a forced
		// transition, or null if there is none.
		return Abilities.Abilities.Find( a => a.AbilityType.category == category && CanSetState( a, true ) );
	}
	public Ability GetAbilityForCategory(MelviNex.DataEntities.AbilityCategory category)
	{
		return Abilities.Abilities.Find(a => a.AbilityType.category == category);
	}
	/// <summary>
	/// The base actor has no gesture abilities. Overrides supply them.
	/// </summary>
	public virtual Ability GetActivatableAbilityForGesture(MelviNex.DataEntities.GestureType gestureType)
	{
		return null;
	}
  public bool CanUseAbility( Ability a_ability )
  {
    return CanSetState( a_ability, true );
  }

	////////////////////////////////////////////////////////////////
  // Events

	// Abilites
  public void ActivateAbility(Ability ability)
  {
		// Forced transition, and a refusal is ignored. CanUseAbility runs the same check
		// beforehand.
		SetState( ability, true );
  }

  /// <summary>
  /// Applies each modifier to this actor's Targetable. RevertModifiers is the counterpart, and
  /// OnDestroy uses it for DifficultyModifiers.
  /// </summary>
  public void ApplyModifiers(IEnumerable<MelviNex.DataEntities.ModifierType> modifiers, Targetable source = null, IModifierContext a_context = null)
  {
    foreach (var modifier in modifiers)
    {
      modifier.Apply(this.Targetable, source, a_context);
    }
  }

  public void RevertModifiers(IEnumerable<MelviNex.DataEntities.ModifierType> modifiers, IModifierContext a_context = null)
  {
    foreach (var modifier in modifiers)
    {
      modifier.Revert(this.Targetable, a_context);
    }
  }

  public bool CanAddBuff(MelviNex.DataEntities.BuffCategoryType buffCategory, bool stackable)
  {
    // A dead actor rejects every buff. A stackable buff or one with a null category is always
    // accepted. Otherwise the buff is refused if any active buff already has the same category.
    return !IsDead() && (stackable || buffCategory == null || m_activeBuffs.Find(b => b.Category == buffCategory) == null);
  }

  /// <summary>
  /// Does not call CanAddBuff itself. FixedUpdate removes the buff once it reports that it is no
  /// longer active.
  /// </summary>
  public void AddBuff(ActorBuff buff)
  {
    m_activeBuffs.Add(buff);
    buff.Activate(this);
  }

  public bool HasActiveBuffOfCategoryType( MelviNex.DataEntities.BuffCategoryType buffCategory )
  {
    return ( m_activeBuffs.Find( b => b.Category == buffCategory ) != null );
  }

  public void Knockback(Vector3 dir, float speed, float duration, string animationName, string effectName)
  {
    // The duration multiplier scales speed as well. For example, a multiplier of 0.5 turns 1 s at
    // speed 10 into 0.5 s at speed 5, and a multiplier of 0 cancels the knockback.
    duration *= knockbackDurationMultiplier.Value;
    speed *= knockbackDurationMultiplier.Value;

    if (duration > 0)
    {
      // Reuses a stunned state that is already running, otherwise forces entry to the "stunned"
      // state. That state is expected to be an ActorState_Stunned.
      if (CurrentState is ActorState_Stunned || SetState("stunned", true))
      {
        var stunnedState = CurrentState as ActorState_Stunned;
        stunnedState.Knockback( duration, animationName, effectName, dir, speed );
      }
    }
  }

  public void Stun(float duration, string animationName, string startEffectName, string endEffectName)
  {
    // A multiplier of 0 gives zero duration, so the stun is skipped completely.
    duration *= stunDurationMultiplier.Value;
    if (duration > 0)
    {
      if (CurrentState is ActorState_Stunned || SetState("stunned", true))
      {
        var stunnedState = CurrentState as ActorState_Stunned;
        stunnedState.Stun( duration, animationName, startEffectName, endEffectName );
      }
		}
	}

  public void Confuse( float duration, string startEffectName, string endEffectName )
  {
    duration *= confusionDurationMultiplier.Value;

    if ( duration > 0 )
    {
      // While confused, the actor is moved to the Neutral team and forced idle. Targets it marked
      // earlier keep the team they copied when they were created.
      Targetable.team = MelviNex.DataEntities.TeamType.Neutral;
      SetIdle();

      if ( string.IsNullOrEmpty( startEffectName ) == false )
      {
        PlayEffect( startEffectName );
      }

      if ( string.IsNullOrEmpty( endEffectName ) == false )
      {
        // End effect names accumulate in the list, and BreakConfuse plays every name stored there.
        m_breakConfusionEffectNames.Add( endEffectName );
      }

      // Invoke finds the method by its string name, so renaming BreakConfuse breaks this call
      // without any compile error.
      Invoke( "BreakConfuse", duration );
    }
  }

  public void Decoy( Decoy a_decoyPrefab, float duration, float healthRatio )
  {
    duration *= decoyDurationMultiplier.Value;

    if ( duration > 0 )
    {
      // The global:: qualifier is needed because, inside Actor, the name Decoy resolves to this
      // method rather than to the Decoy type.
      global::Decoy.Create( this, a_decoyPrefab, duration, healthRatio );
    }
  }

  public void BreakConfuse()
  {
    // Always sets the team to Enemy, whatever team the actor had before Confuse.
    Targetable.team = MelviNex.DataEntities.TeamType.Enemy;
    SetIdle();

    m_breakConfusionEffectNames.ForEach( e => PlayEffect( e ) );
  }

	/// <summary>
	/// Sends the event to the model's effect set at intensity 1. When recurse is true, it also
	/// forwards the event to the inventory items.
	/// </summary>
	public void PlayEffect(string effectName, bool recurse)
	{
		if (EffectSet)
		{
			EffectSet.SendEvent(effectName, Model.EffectSource, 1.0f);
		}
		if (recurse && Inventory != null)
		{
			Inventory.PlayEffect( effectName );
		}
	}
  public void StopAllEffects()
  {
    if ( EffectSet )
    {
      EffectSet.StopAll(Model.EffectSource);
    }
  }

	public void PlayEffect( string effectName )
	{
		PlayEffect(effectName, false);
	}

	// delegate from Destroyable
	public virtual void OnDie(Destroyable source)
	{
		// Forced, so death wins over any state. Destroying the ground target means a later
		// SetGroundTargetPosition call creates a new one.
		SetState("dead", true);
		if (m_groundTarget)
		{
			Destroy(m_groundTarget.gameObject);
		}
	}

	public virtual void OnResurrect()
	{
		SetState("resurrect", true);
	}

	void OnTakeDamage( Destroyable target, Targetable attacker, float amount, bool isCriticalHit, bool isTicking )
	{
		// Every hit restarts the 2.5 s window that IsInCombat checks.
		ResetCombatTimer();
		m_actorFloatingText.OnTakeDamage( attacker, amount, isCriticalHit );
	}

	/// <summary>
	/// Treats health as already lowered by amount and fires "damage_inc" when the hit crosses a 20%
	/// band. For example, with max 100 and a hit of 10 dropping health from 65 to 55, the band goes
	/// from floor(3.25)=3 to floor(2.75)=2, so the event is sent with intensity 1-0.55*0.75=0.5875.
	/// A killing hit leaves health at 0 and is skipped.
	/// </summary>
	void DamagePercentageEvent( Destroyable target, Targetable attacker, float amount, bool isCriticalHit, bool isTicking )
	{
		if( Destroyable.health > 0 && amount > 0 )
		{
			float healthNow = Destroyable.health / ( float )Destroyable.maxHealth;
			float bandBeforeHit = Mathf.Floor( ( Destroyable.health + amount ) / ( float )Destroyable.maxHealth / 0.2f );
			float bandNow = Mathf.Floor( healthNow / 0.2f );
			if( bandBeforeHit != bandNow )
			{
				EffectSet.SendEvent( "damage_inc", Model.EffectSource, 1 - ( healthNow * 0.75f ) );
			}
		}
	}

	void OnHeal( float amount )
	{
		m_actorFloatingText.OnHeal( amount );
	}

  public void ResetCombatTimer()
  {
    m_lastCombatTime = Time.time;
  }

  public void SetEnemyTargetMarkerPosition(Vector3 position)
  {
    // Creates a hidden, zero-radius Targetable on first use, copying the actor's team at that
    // moment. Later calls only move it.
    if (!m_currEnemyTargetMarker)
    {
			GameObject go = new GameObject("Enemy Target Marker: " + name);
			m_currEnemyTargetMarker = go.AddComponent<Targetable>();
      m_currEnemyTargetMarker.aimOffset = Vector3.zero;
      m_currEnemyTargetMarker.team = Targetable.team;
			m_currEnemyTargetMarker.hidden = true;
			m_currEnemyTargetMarker.radius = 0;
    }
    m_currEnemyTargetMarker.transform.position = position;
  }

  public void SetGroundTargetPosition(Vector3 position)
  {
    // Same lazy creation as the enemy marker. This object is the shared target used by position
    // moves and by Update's tracking of the live target.
    if (!m_groundTarget)
    {
      GameObject go = new GameObject("Ground Target: " + name);
      m_groundTarget = go.AddComponent<Targetable>();
      m_groundTarget.aimOffset = Vector3.zero;
      m_groundTarget.team = Targetable.team;
      m_groundTarget.hidden = true;
			m_groundTarget.radius = 0;
    }
    m_groundTarget.transform.position = position;
  }

  /// <summary>
  /// Returns false for an unknown state name without logging, unlike SetState.
  /// </summary>
  bool CanSetState(string stateName, bool force)
  {
    ActorState newState = m_stateSet.FindState(stateName);
    if (newState)
    {
      return CanSetState(newState, force);
    }
    return false;
  }

  protected bool CanSetState(ActorState state, bool force)
  {
    // Before any state has been set, only the new state's own CanActivate check applies.
    return (m_currentState == null || m_currentState.CanTransitionTo(state, force)) && state.CanActivate();
  }

  public bool SetState(string stateName)
  {
    return SetState(stateName, false);
  }

  public bool SetState(string stateName, bool force)
  {
    ActorState newState = m_stateSet.FindState(stateName);
    if (newState)
    {
      return SetState(newState, force);
    }
    Debug.LogError("Unable to find state \"" + stateName + "\" in actor: " + name);
    return false;
  }

  public bool SetState(ActorState state)
  {
    return SetState(state, false);
  }

	/// <summary>
	/// The old state is deactivated before the new one is assigned and activated. Re-entering the
	/// same state is allowed only if its CanTransitionTo permits it, and in that case it is
	/// deactivated and then activated again.
	/// </summary>
	public bool SetState(ActorState state, bool force)
  {
		if ( state == null )
		{
      Debug.LogError("Cannot set null state on actor: " + name);
      return false;
    }
    if (CanSetState( state, force ) )
    {
      if (m_currentState != null)
      {
        m_currentState.Deactivate();
      }
			m_currentState = state;
      m_currentState.Actor = this;
      m_currentState.Activate();
      return true;
    }
    return false;
  }

  public void FacePosition(Vector3 targetPosition, bool snap = false)
  {
    // Flattens the target to the model's height so only the yaw changes. A near-zero offset is
    // skipped because LookRotation needs a non-zero direction.
    Vector3 targetPositionFlat = new Vector3(targetPosition.x, Model.transform.position.y, targetPosition.z);
    Vector3 diff = targetPositionFlat - Model.transform.position;
    if (diff.sqrMagnitude > float.Epsilon)
    {
      Quaternion diffRot = Quaternion.LookRotation(diff);
      // Turns off the agent's own rotation so it does not overwrite the rotation set on the next
      // line.
      NavMeshAgent.updateRotation = false;
      transform.rotation = diffRot;
    }
  }

  public virtual MoveResult UpdateMoving(Targetable target, float speed, float distanceThreshold, MoveFlag moveFlags)
  {
    if(!target)
    {
      return MoveResult.Fail;
    }

    // Sets the destination and speed again on every call, so a moving target is followed.
    Vector3 destination = target.GetMoveDestination(this);
    NavMeshAgent.SetDestination( destination );
    NavMeshAgent.speed = speed;
    if ((moveFlags & MoveFlag.IgnoreObstacles) != 0)
    {
      NavMeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
    }
    else
    {
      NavMeshAgent.obstacleAvoidanceType = m_defaultObstacleAvoidanceType;
    }

    float distanceFromDestination = 0.0f;
    if( ( moveFlags & MoveFlag.RequireLOS ) == 0 )
    {
      // Without the LOS flag, the distance is measured to the agent's stored destination, with a
      // 0.05 tolerance. With the flag, it is measured to the raw destination.
      distanceFromDestination = Vector3.Distance( NavMeshAgent.destination, transform.position ) - 0.05f;
    }
    else
    {
      distanceFromDestination = Vector3.Distance( destination, transform.position );
    }

    if ( distanceFromDestination <= distanceThreshold )
    {
      // With RequireLOS, being within the threshold is not enough: the actor keeps reporting
      // Moving until it can see the target. On arrival, the agent is stopped and its path is
      // cleared.
      if ( ( moveFlags & MoveFlag.RequireLOS ) == 0 || Targetable.LOS( target ) )
			{
	      NavMeshAgent.Stop();
	      NavMeshAgent.ResetPath();
        return MoveResult.Arrived;
      }
    }

    return MoveResult.Moving;

  }

  public void SetupModel(ActorModel modelPrefab)
	{
    // Takes the model from the pool, parented under the actor. The state set is then instantiated
    // from the prefab's own states.
    m_model = PoolManager.Instance[modelPrefab].Get(transform) as ActorModel;
    m_model.Actor = this;
    m_model.Prefab = modelPrefab;
    if (modelPrefab.states)
    {
      m_stateSet = modelPrefab.states.Instantiate(transform);
      m_stateSet.Actor = this;
    }
    else
    {
      Debug.LogError("Actor \"" + name + "\" does not have a state set");
    }
		m_actorFloatingText = new ActorFloatingText();
		m_actorFloatingText.Actor = this;
	}

  /// <summary>
  /// Applies the skin to the model and to every inventory item, so Inventory must already be cached
  /// when a skin is passed.
  /// </summary>
  public void SetupSkin(ActorSkin skin)
  {
    Debug.Log("Setting skin to " + (skin != null ? skin.name : "null"));
    if (skin != null)
    {
      skin.ApplySkin(m_model);
      foreach (var itemInstance in Inventory.Items)
      {
        skin.ApplySkin(itemInstance, m_model);
      }
    }
    else
    {
      Debug.LogWarning("No set skin or default skin found for " + m_actorType.name + ", using material on ActorModel prefab.");
    }
  }


  /// <summary>
  /// Start calls this, but code that needs the components earlier can call it first. It also lets
  /// Targetable cache its own components.
  /// </summary>
  public void InitialiseCachedComponents()
  {
    Targetable = GetComponent<Targetable>();
    Destroyable = GetComponent<Destroyable>();
    Inventory = GetComponent<ActorInventory>();
    Abilities = GetComponent<ActorAbilities>();
    NavMeshAgent = GetComponent<NavMeshAgent>();
    if (Targetable)
    {
      Targetable.InitialiseCachedComponents();
    }
  }

  protected virtual void Awake()
  {
  }

  protected virtual void OnDestroy()
  {
		// Undoes what setup added: it reverts the difficulty modifiers, empties the inventory,
		// tells ActorType about the despawn and removes the same five handlers that Start
		// subscribed.
		if ( DifficultyModifiers != null ) RevertModifiers( DifficultyModifiers, null );
    Inventory.RemoveAll();
    if (ActorType != null)
    {
      ActorType.DeSpawn(this);
    }

    if (Destroyable)
    {
      Destroyable.OnDie -= this.OnDie;
      Destroyable.OnTakeDamage -= this.OnTakeDamage;
			Destroyable.OnResurrect -= this.OnResurrect;
			Destroyable.OnHeal -= this.OnHeal;
			Destroyable.OnTakeDamage -= this.DamagePercentageEvent;
		}
  }

	protected virtual void Start()
	{
    InitialiseCachedComponents();
    if (Destroyable)
    {
      Destroyable.OnDie += this.OnDie;
			Destroyable.OnTakeDamage += this.OnTakeDamage;
			Destroyable.OnResurrect += this.OnResurrect;
			Destroyable.OnHeal += this.OnHeal;
			Destroyable.OnTakeDamage += this.DamagePercentageEvent;
    }
    gameObject.layer = LayerMask.NameToLayer("Actor");
    EncounterSpawnPoint encounterSpawnPoint = m_spawnPoint as EncounterSpawnPoint;
    // The "spawn" state is used only for an EncounterSpawnPoint that has a spawn animation.
    if (encounterSpawnPoint != null && !string.IsNullOrEmpty(encounterSpawnPoint.spawnAnimation))
    {
      SetState("spawn");
    }
    else
    {
      SetState("idle");
    }
		// Recursive, so the inventory items also receive "start".
		PlayEffect("start", true);
	}

	public virtual void FinishedMovingToTarget(Targetable target)
	{
		CurrentTarget = null;
	}

	protected virtual void Update()
	{
    if (CurrentState)
    {
      CurrentState.Process();
    }

    // Keeps the ground target on the live target's position, so it holds the last known position
    // if that target is lost. This is skipped while dead because OnDie destroyed the ground
    // target, and the call would create a new one.
    if (CurrentTarget && CurrentTarget != m_groundTarget && !(CurrentState is ActorState_Dead))
    {
      SetGroundTargetPosition(CurrentTarget.transform.position);
    }

		m_actorFloatingText.Update();
  }

	protected virtual void FixedUpdate()
	{
    // The index only advances when a buff is kept. For example, with [A, B] where A has ended, A
    // is removed and B, now at index 0, is updated in the same pass.
    for (int i = 0; i < m_activeBuffs.Count; )
    {
      m_activeBuffs[i].Update();
      if (!m_activeBuffs[i].IsActive)
      {
        m_activeBuffs.RemoveAt(i);
      }
      else
      {
        ++i;
      }
    }
  }

  void OnDrawGizmos()
  {
    if ( !gameObject.active ) return;
  }
  void OnDrawGizmosSelected()
  {
  }

  /// <summary>
  /// Adds a_offset to the entry for each slot, creating missing entries and dropping any whose
  /// total is at or below epsilon, then returns the mean of the entries left. For example, Head
  /// +0.3 returns 0.3, then Legs +0.1 returns 0.2, then Head -0.3 removes Head and returns 0.1. A
  /// slot listed twice in a_slots is added twice.
  /// </summary>
  public static float ApplyItemStatOffset( List<ItemStatOffset> a_offsets, List<Core.Data.Entities.EntityRef<MelviNex.DataEntities.ItemSlotType>> a_slots, float a_offset )
  {
    foreach(var s in a_slots )
    { 
      int index = a_offsets.FindIndex(o => o.m_slot == s);
      if (index == -1)
      {
        index = a_offsets.Count;
        a_offsets.Add(new ItemStatOffset() { m_slot = s });
      }
      // ItemStatOffset is a struct, so the changed copy has to be written back into the list.
      var offset = a_offsets[index];
      offset.m_offset += a_offset;
      if ( offset.m_offset > float.Epsilon )
      {
        a_offsets[index] = offset;
      }
      else
      {
        a_offsets.RemoveAt(index);
      }
    }
    float totalOffset = 0;
    for (int i = 0; i < a_offsets.Count; ++i)
    {
      totalOffset += a_offsets[i].m_offset;
    }
    return a_offsets.Count > 0 ? totalOffset / a_offsets.Count : 0;
  }

  /// <summary>
  /// Stores whether each buff category is stackable, filled in by SetBuffCategoryTypeStackable.
  /// </summary>
  private Dictionary<MelviNex.DataEntities.BuffCategoryType, bool> m_stackableBuffsTypes = new Dictionary<MelviNex.DataEntities.BuffCategoryType, bool>();
  private List<ActorBuff> m_activeBuffs = new List<ActorBuff>();
  private List<string> m_breakConfusionEffectNames = new List<string>();

  private MelviNex.DataEntities.ActorType m_actorType;
	private Targetable m_lastEnemyTarget;
	private Targetable m_groundTarget;
  private Targetable m_currentTarget;
	protected Targetable m_currEnemyTargetMarker;
  private ActorState m_currentState;
  /// <summary>
  /// Null until the first hit, and IsInCombat reads null as "not in combat".
  /// </summary>
  float? m_lastCombatTime;
  private SpawnPoint m_spawnPoint;
  private ObstacleAvoidanceType m_defaultObstacleAvoidanceType;
	ActorFloatingText m_actorFloatingText;
  private List<MelviNex.DataEntities.ModifierType> difficultyModifiers;

  private ActorModel m_model;
  private ActorStateSet m_stateSet;
  private bool mActorDissolveOnDeath = true;
}
