/*
 * Turns pointer events from UIManager into player commands. HandleInput classifies each event as a
 * single or double tap, a drag or a release. HandleScreenTap raycasts from the player camera into
 * the ground and targetable layers, FindBestTarget picks the actor the ray passed closest to, and
 * HandleTap sets the player's target and activates the ability bound to the gesture. Hits from the
 * press, the drag start time and whether the drag crossed the player stay in fields until
 * HandleRelease uses them for dashes and swipes and clears them. Update keeps the target and
 * last-enemy indicators following the player's target.
 */
using UnityEngine;
using MelviNex.DataEntities;

public class InputManager : MonoBehaviour 
{
	public static InputManager Instance;
	
	/// <summary>
	/// A press counts as a double tap when it comes within doubleTapTime seconds and
	/// doubleTapScreenDistance screen pixels of the previous tap.
	/// </summary>
	public float doubleTapTime = 0.25f;
	public float doubleTapScreenDistance = 20.0f;
	/// <summary>
	/// A release is a swipe only if it comes less than swipeTime seconds after the drag began and
	/// more than swipeScreenDistance pixels from the press.
	/// </summary>
	public float swipeTime = 0.5f;
	public float swipeScreenDistance = 50.0f;
	public LayerMask guiLayerMask;
	public LayerMask groundLayerMask;
	public LayerMask[] targetableLayerMasks;
	
	public GameObject moveIndicatorPrefab;
	public GameObject lookIndicatorPrefab;
	public GameObject attackIndicatorPrefab;
	public GameObject targetEnemyIndicatorPrefab;
	
	private Vector3 m_lastPressPos;
	private bool m_isPressed;
	private Vector3 m_lastTapPos = Vector3.zero;
	private bool m_activatingAbilityForGesture;
	private float m_lastTapTime;
	private float mDragStartTime;
	private bool mIsDragging;

	public enum TapType
	{
		Single,
		Double,
		Drag
	}

	/// <summary>
	/// Bitwise OR of all targetableLayerMasks, built in Start and combined with groundLayerMask in
	/// every raycast.
	/// </summary>
	private int targetableLayerMask;
	
	private GameObject m_targetIndicator;
	private GameObject m_targetIndicatorPrefab;
	
	private GameObject m_lastEnemyTargetIndicator;
	
	private bool m_gestureIncludesPlayer;
	
	public bool IsActivatingAbilityForGesture
	{
		get { return m_activatingAbilityForGesture; }
	}

	public void HighlightTargetIndicator() 
	{
		if (m_targetIndicator) 
		{
			// Restores the prefab's scale before punching to 1.25 over 0.6, so each punch starts
			// from the prefab's base scale.
			m_targetIndicator.transform.localScale = m_targetIndicatorPrefab.transform.localScale;
			PunchScale.Do(m_targetIndicator, Vector3.one * 1.25f, 0.6f);
		}
	}
	
	/// <summary>
	/// Hits from the last single press, kept until release so that drags can check whether the
	/// gesture began on the player.
	/// </summary>
	private RaycastHit[] mLastPressHits;
	
	private void HandleInput(POINTER_INFO ptr)
	{
		// Events are ignored while the UI blocks input, while the pointer is over a UI object, or
		// while there is no player.
		if (UIManager.instance.blockInput)
			return;
		
		if (ptr.targetObj != null)
		    return;
		
		if (!Player.Instance)
			return;
		
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.PRESS:
			// Example: a tap at t=10.0 at (100,100), then a press at t=10.2 at (110,100): 0.2 ≤
			// 0.25 and distance 10 < 20, so the press counts as Double.
			float deltaTapTime = Time.time - m_lastTapTime;
			if (deltaTapTime <= doubleTapTime && Vector3.Distance(m_lastTapPos, ptr.devicePos) < doubleTapScreenDistance) 
			{
				HandleScreenTap(ptr.devicePos, TapType.Double);
			} 
			else 
			{
				HandleScreenTap(ptr.devicePos, TapType.Single);
			}
			m_lastPressPos = ptr.devicePos;
			m_isPressed = true;
			break;
		case POINTER_INFO.INPUT_EVENT.NO_CHANGE:
			// Holding still keeps issuing drags, so the player follows a stationary finger; in
			// target state a held still pointer is ignored.
			if (m_isPressed && Player.Instance.CurrentState.stateName != "target")
				HandleScreenTap(ptr.devicePos, TapType.Drag);
			break;
		case POINTER_INFO.INPUT_EVENT.DRAG:
			if (m_isPressed)
				HandleScreenTap(ptr.devicePos, TapType.Drag);
			break;
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			HandleRelease(ptr.devicePos);
			// Zeroing the tap time after a hold means the next press is not counted as a double
			// tap.
			m_lastTapTime = 0;
			m_isPressed = false;
			break;
		case POINTER_INFO.INPUT_EVENT.TAP:
			HandleRelease(ptr.devicePos);
			// A tap records its time and position for the double-tap test on the next press.
			m_lastTapTime = Time.time;
			m_lastTapPos = ptr.devicePos;
			m_isPressed = false;
			break;
		}
	}
	
	private void HandleScreenTap(Vector3 screenPos, TapType tapType)
	{		
		Actor player = Player.Instance;
		// m_isPressed is set only after this call on PRESS, so this is true for the press itself
		// and false for every drag.
		bool allowTargetMove = !m_isPressed;
		bool canTargetAnything = true;
		
		Ray r = GameManager.Instance.playerCamera.ScreenPointToRay(screenPos);
		RaycastHit[] hits = Physics.RaycastAll(r, float.PositiveInfinity, groundLayerMask.value | targetableLayerMask);

		//Store all hits that happened on the initial hit/press so that we can limit hits on drags
		if (tapType == TapType.Single)
		{
			mLastPressHits = hits;
		}
		else if (tapType == TapType.Drag)
		{
			if (!mIsDragging)
			{
				mDragStartTime = Time.time;
				mIsDragging = true;
			}

			// Holding for 0.1 s or more on a drag that started on the player switches the player
			// into the "target" state for aiming a dash.
			if (IsPlayerPresentInHitCache(mLastPressHits) && Time.time - mDragStartTime >= 0.1f)
			{
				player.SetState("target");
			}
			// Records that the gesture crossed the player; HandleRelease requires this for a
			// swipe.
			if (IsPlayerPresentInHitCache(hits))
			{
				m_gestureIncludesPlayer = true;
			}
		}
		
		// ground hit position is necessary for determining where 
		// the player moves to
		Vector3? groundHitPos = GetGroundHitPosition(hits);
		if (groundHitPos == null)
		{
			// With no ground hit, the screen point is projected onto a horizontal plane through
			// the player and snapped to the nearest NavMesh point within 30 units, or left on the
			// plane if none is found.
			groundHitPos = GetNearestPointOnNavMeshFromScreenPos(screenPos);
		}
		
		if (hits.Length > 0)
		{
		    // Drags in ActorState_Target consider actors only when TargetActors is set; otherwise
		    // they aim at the ground position.
		    if (tapType != TapType.Drag || !(player.CurrentState is ActorState_Target) || ((ActorState_Target)player.CurrentState).TargetActors)
		    {
				// if the targeting system is in the process of targeting a target, we cannot put targets only
				// rather, we want to be more generous and allow them to target the ground
				FindBestTarget(tapType, player, allowTargetMove, canTargetAnything, hits, r.direction, (Vector3)groundHitPos);
			    return;
		    }
		}

		HandleTap((Vector3)groundHitPos, null, tapType);
	}

	private Vector3 GetNearestPointOnNavMeshFromScreenPos(Vector3 screenPos)
	{
		//Set up a flat plane
		Plane plane = new Plane(Vector3.up, Player.Instance.transform.position);

		float distance = Mathf.Infinity;
		Ray r = GameManager.Instance.playerCamera.ScreenPointToRay(screenPos);
		plane.Raycast(r, out distance);
		Vector3 screenPosWorldPt = r.GetPoint(distance);

		NavMeshHit navHit;
		if (NavMesh.SamplePosition(screenPosWorldPt, out navHit, 30f, NavMesh.AllAreas))
		{
			return navHit.position;
		}

		return screenPosWorldPt;
	}
	
	/// <summary>
	/// Among hits on enabled targetables other than the player's own, picks the one with the
	/// smallest angle from GetAngleBetweenGroundHitAndCollider. With no candidate, it taps the
	/// ground position with a null target.
	/// </summary>
	private void FindBestTarget(TapType tapType, Actor player, bool canTargetPlayer, bool canTargetAnything, 
								RaycastHit[] hits, Vector3 clickVector, Vector3 groundHitPos)
	{
		Vector3 pos = groundHitPos;
		Targetable targetable = null;
		float targetAngle = Mathf.Infinity;
		
		foreach (RaycastHit hit in hits)
		{
			TargetableTrigger trigger = hit.collider.GetComponent<TargetableTrigger>();
			if (trigger && trigger.targetable && trigger.targetable.enabled)
			{
				// The player's own targetable is skipped here whatever canTargetPlayer says.
				if (canTargetPlayer || trigger.targetable != player.Targetable)
				{
					if (canTargetAnything || !trigger.targetable)
					{
						if (trigger.targetable == player.Targetable)
							continue;
						
						if (!targetable)
						{
							targetable = trigger.targetable;
							pos = targetable.transform.position;
							targetAngle = GetAngleBetweenGroundHitAndCollider(groundHitPos, hit, clickVector);
						}
						else
						{
							float angle = GetAngleBetweenGroundHitAndCollider(groundHitPos, hit, clickVector);
							// Replacement needs a strictly smaller angle, so ties keep the earlier
							// hit in the array. A first candidate with an infinite angle stays
							// only until a capsule hit gives a finite one.
							if (angle < targetAngle)
							{
								targetable = trigger.targetable;
								pos = targetable.transform.position;
								targetAngle = angle;
							}
						}
					}
				}
			}
		}
		
		HandleTap(pos, targetable, tapType);
	}
	
	/// <summary>
	/// Returns infinity for non-capsule colliders, so those rank last.
	/// </summary>
	private float GetAngleBetweenGroundHitAndCollider(Vector3 groundHit, RaycastHit colliderHit, Vector3 clickVector) 
	{
		float angle = Mathf.Infinity;
		
		CapsuleCollider capCollider = colliderHit.collider as CapsuleCollider;
		if (capCollider != null) 
		{
			Vector3 colliderCenter = capCollider.gameObject.transform.TransformPoint(capCollider.center);
			Vector3 groundHitToColliderHit = groundHit - colliderHit.point;
			Vector3 groundHitToColliderCenter = groundHit - colliderCenter;
			// Angle at the ground point between the direction to where the ray struck the capsule
			// and the direction to its centre; smaller means the ray passed nearer the centre.
			angle = Vector3.Angle(groundHitToColliderCenter, groundHitToColliderHit);
		}
		
		return angle;
	}

	private bool IsPlayerPresentInHitCache(RaycastHit[] a_hits)
	{
		// Null occurs before any single press and after every release.
		if (a_hits == null)
		{
			return false;
		}
		
		foreach (RaycastHit hit in a_hits)
		{
			if (hit.collider != null && hit.collider.gameObject.layer == LayerMask.NameToLayer("Player"))
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Returns the nearest hit on the ground layer, or null if there is none.
	/// </summary>
	private Vector3? GetGroundHitPosition(RaycastHit[] hits)
	{
		float minDistance = float.MaxValue;
		Vector3? hitPos = null;
		
		foreach (RaycastHit hit in hits)
		{
			// A hit counts as ground only when the mask equals exactly its layer bit, so
			// groundLayerMask must hold a single layer; for example, layer 8 is bit 256.
			if (1 << (hit).collider.gameObject.layer == groundLayerMask.value)
			{
				if (hit.distance < minDistance)
				{
					minDistance = hit.distance;
					hitPos = hit.point;
				}
			}
		}

		return hitPos;
	}
	
	/// <summary>
	/// Dead players ignore taps.
	/// </summary>
	private void HandleTap(Vector3 worldPos, Targetable target, TapType tapType) 
	{
		Actor player = Player.Instance;

		if (player.IsDead())
		{
			return;
		}
			
		switch (tapType)
		{
		case TapType.Single:
			SetPlayerTarget(player, worldPos, target);
			ActivateAbilityForGesture(player, GestureType.Tap);
			break;
		case TapType.Double:
			SetPlayerTarget(player, worldPos, target);
			ActivateAbilityForGesture(player, GestureType.DoubleTap);
			break;
		case TapType.Drag:
			// In target state a drag only aims, at an actor other than the player or else at the
			// point, and activates no ability.
			if (player.CurrentState.stateName == "target")
			{
				if (target && target != player.Targetable)
				{
					player.SetTarget(target);
				}
				else 
				{
					player.SetTarget(worldPos);
				}
			}
			else if (player.CurrentTarget != target)
			{
				// Outside target state a drag re-targets and activates the Tap ability only when
				// the picked target differs from the current one.
				SetPlayerTarget(player, worldPos, target);
				ActivateAbilityForGesture(player, GestureType.Tap);
			}
			break;
		}
	}

	private void HandleRelease(Vector3 screenPos)
	{
		Vector3 deltaScreenPos = screenPos - m_lastPressPos;
		// Example: the drag starts at t=5.0 and is released at t=5.3, 80 px to the left: 0.3 < 0.5
		// and 80 > 50, so this is a SwipeRtoL if the player was crossed.
		bool swipe = m_gestureIncludesPlayer && deltaScreenPos.magnitude > swipeScreenDistance && Time.time - mDragStartTime < swipeTime;
		
		Actor player = Player.Instance;
		
		// Gesture state is cleared before the death check, so the next gesture starts fresh even
		// if the player died mid-drag.
		mLastPressHits = null;
		mDragStartTime = 0;
		mIsDragging = false;
		m_gestureIncludesPlayer = false;
		
		if (player.IsDead())
		{
			return;
		}

		//set idle after releasing the handle only if you're dashing
		if (player.CurrentState.stateName == "target")
		{
			// Releasing while aiming at another target dashes to it; if no Dash ability can
			// activate, the player drops the target and goes idle.
			if (player.CurrentTarget && player.CurrentTarget != player.Targetable)
			{
				if (!ActivateAbilityForGesture(player, GestureType.Dash))
				{
					//reset character to idle
					player.CurrentTarget = null;
					player.SetIdle();
				}
			}
		}
		else if (swipe)
		{
			GestureType swipeGesture = GestureType.SwipeLtoR;
			if (deltaScreenPos.x < 0)
				swipeGesture = GestureType.SwipeRtoL;
			
			// A swipe with no ability bound to its direction changes nothing; otherwise the player
			// stops before the ability fires.
			if (GetActivatableAbilityForGesture(player, swipeGesture) != null)
			{
				player.CurrentTarget = null;
				player.SetIdle();
				ActivateAbilityForGesture(player, swipeGesture);
			}
		}
	}
	
	private void SetPlayerTarget(Actor player, Vector3 worldPos, Targetable target) 
	{	
		// Actors other than the player are targeted directly. A ground point is skipped only when
		// the player already has its ground target and the point is within 1 unit of it, e.g. a
		// tap 0.5 units away.
		if (target && target != player.Targetable)
		{
			player.SetTarget(target);
		}
		else if (player.CurrentTarget != player.GroundTarget || Vector3.Distance(player.transform.position, worldPos) > 1.0f)
		{
			player.SetTarget(worldPos);
		}
	}
	
	private Ability GetActivatableAbilityForGesture(Actor player, GestureType gestureType)
	{
		if (player.Abilities != null)
		{
			return player.GetActivatableAbilityForGesture(gestureType);
		}
		
		return null;
	}
	
	private bool ActivateAbilityForGesture(Actor player, GestureType gestureType)
	{
		// The flag is true only during this call, so code run from ActivateAbility can check
		// IsActivatingAbilityForGesture. Returns whether an ability was found and activated.
		m_activatingAbilityForGesture = true;
		bool activated = false;
		Ability a = GetActivatableAbilityForGesture(player, gestureType);
		if (a)
		{
			player.ActivateAbility(a);
			activated = true;
		}
		m_activatingAbilityForGesture = false;	
		
		return activated;
	}
	
	// internal use: replace the current target indicator
	private void SetTargetIndicator(GameObject prefab) 
	{
		// Re-requesting the current prefab keeps the existing indicator and does not punch it
		// again.
		if (prefab == m_targetIndicatorPrefab)
			return;
		
		// destroy current indicator
		if (m_targetIndicator) 
		{
			ObjectUtils.Destroy(m_targetIndicator);
			m_targetIndicator = null;
		}
		
		// instantiate new target indicator
		m_targetIndicatorPrefab = prefab;
		// Spawned at this manager's position; Update moves it onto the target each frame.
		m_targetIndicator = PoolManager.Instance[prefab].Get(transform.position, Quaternion.identity) as GameObject;
		HighlightTargetIndicator();
	}
	
	// Use this for initialization
	void Start () 
	{
		UIManager.instance.AddMouseTouchPtrListener(HandleInput);
		
		//combine targetable layermasks
		targetableLayerMask = 0;
		for (int i = 0; i < targetableLayerMasks.Length; ++i)
			targetableLayerMask |= targetableLayerMasks[i];
		
		m_lastEnemyTargetIndicator = Instantiate(targetEnemyIndicatorPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		m_lastEnemyTargetIndicator.active = false;
	}

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}
	
	// Update is called once per frame
	void Update () 
	{
		Actor player = Player.Instance;
		// Marks the last enemy only while the player is walking to a ground target and that enemy
		// is alive and not the current target.
		if (player && player.LastEnemyTarget && player.LastEnemyTarget != player.CurrentTarget
				&& player.CurrentTarget == player.GroundTarget 
				&& !player.LastEnemyTarget.Destroyable.IsDead) 
		{
			m_lastEnemyTargetIndicator.transform.position = player.LastEnemyTarget.transform.position;
			m_lastEnemyTargetIndicator.SetActiveRecursively(true);
		} 
		else 
		{
			m_lastEnemyTargetIndicator.SetActiveRecursively(false);
		}

		if (player && player.CurrentTarget && !player.IsIdle()) 
		{
			// In target state the indicator shows an attack when aiming at another target with a
			// Dash ability available, and a look indicator otherwise.
			if (player.CurrentState.stateName == "target") 
			{
				//Display the attack indicator to show a dash instead of the look indicator
				if (player.CurrentTarget != player.Targetable && GetActivatableAbilityForGesture(player, GestureType.Dash)) 
				{
					SetTargetIndicator(attackIndicatorPrefab);
				} 
				else 
				{
					SetTargetIndicator(lookIndicatorPrefab);
				}
			} 
			else 
			{
				// Outside target state, enemies get the attack indicator, hidden targets the move
				// indicator, and everything else the look indicator.
				if (player.CurrentTarget.IsEnemy(player.Targetable)) 
				{
					SetTargetIndicator(attackIndicatorPrefab);
				} 
				else if (player.CurrentTarget.hidden) 
				{
					SetTargetIndicator(moveIndicatorPrefab);
				}
				else
				{
					SetTargetIndicator(lookIndicatorPrefab);
				}
			}
			
			if (m_targetIndicator) 
				m_targetIndicator.transform.position = player.CurrentTarget.transform.position;
		} 
		else if (m_targetIndicator) 
		{
			// Clearing the prefab too makes the next SetTargetIndicator call create a new
			// indicator.
			ObjectUtils.Destroy(m_targetIndicator);
			m_targetIndicator = null;
			m_targetIndicatorPrefab = null;
		}
	}
}
