using System.Collections.Generic;
using UnityEngine;
using MelviNex.DataEntities;

namespace Core.Data.Entities {
	/// <summary>
	/// The team-aware target on every actor, decoy, trap, field and ground point. It links to the
	/// Actor and Destroyable beside it, answers team and range queries, and hands out melee anchor
	/// slots around itself. A hidden one only marks a point on the ground.
	/// </summary>
	public class Targetable : MonoBehaviour {
		public delegate void OnDealDamageDelegate(Destroyable target, Targetable source, float amount, bool isCriticalHit, bool isTicking);

		/// <summary>
		/// One melee slot around the target. Locked while its holder is attacking from it.
		/// </summary>
		public class Anchor {
			public Actor Actor;
			public bool Locked;
			public Vector3 Direction;
			public float Range;
		}

		private const int AnchorCount = 8;

		private static List<Targetable> s_targetables = new List<Targetable>();

		public float radius;
		public float height;
		public Vector3 aimOffset;
		public TeamType team;
		public bool hidden;

		/// <summary>
		/// Raised by the victim's Destroyable with the victim, this attacker and the damage dealt.
		/// </summary>
		public OnDealDamageDelegate OnDealDamage = null;

		private Actor m_actor;
		private Destroyable m_destroyable;
		private Anchor[] m_anchors;
		private TargetableTrigger m_trigger;

		public bool IsInvisible { get; set; }

		public Actor Actor {
			get {
				if (!m_actor) m_actor = GetComponent<Actor>();
				return m_actor;
			}
		}

		/// <summary>
		/// Looked up again while missing, since a decoy adds its Destroyable after its Targetable.
		/// </summary>
		public Destroyable Destroyable {
			get {
				if (!m_destroyable) m_destroyable = GetComponent<Destroyable>();
				return m_destroyable;
			}
		}

		public Vector3 AimPos {
			get { return transform.position + aimOffset; }
		}

		public int AnchoredActorsCount {
			get {
				int count = 0;
				if (m_anchors != null) {
					foreach (var anchor in m_anchors) {
						if (anchor.Actor) ++count;
					}
				}
				return count;
			}
		}

		public void InitialiseCachedComponents() {
			m_actor = GetComponent<Actor>();
			m_destroyable = GetComponent<Destroyable>();
		}

		/// <summary>
		/// Every layer whose name is a team in the mask, e.g. Enemy | Player gives the layers
		/// "Enemy" and "Player". Teams without a layer add nothing.
		/// </summary>
		public static int TeamMaskToLayerMask(TeamType a_teamMask) {
			int layerMask = 0;
			foreach (TeamType team in new[] { TeamType.Neutral, TeamType.Enemy, TeamType.Player }) {
				int layer = LayerMask.NameToLayer(team.ToString());
				if ((a_teamMask & team) != 0 && layer >= 0) layerMask |= 1 << layer;
			}
			return layerMask;
		}

		public TeamType GetOtherTeams() {
			return TeamType.All & ~team;
		}

		/// <summary>
		/// Player and Enemy oppose each other; a neutral (confused) side opposes both.
		/// </summary>
		public TeamType GetOpposingTeam() {
			switch (team) {
				case TeamType.Player: return TeamType.Enemy;
				case TeamType.Enemy: return TeamType.Player;
				default: return GetOtherTeams();
			}
		}

		public bool IsEnemy(Targetable a_other) {
			return a_other && (a_other.GetOpposingTeam() & team) != 0;
		}

		/// <summary>
		/// Only an enabled, living Destroyable of another team can be attacked; points on the
		/// ground and the attacker itself cannot.
		/// </summary>
		public bool CanAttack(Targetable a_target) {
			return a_target && a_target != this && a_target.enabled && !a_target.hidden
				&& (a_target.team & GetOtherTeams()) != 0
				&& a_target.Destroyable && !a_target.Destroyable.IsDead;
		}

		public float Distance(Targetable a_other) {
			return Vector3.Distance(transform.position, a_other.transform.position);
		}

		/// <summary>
		/// Nothing but world geometry blocks the line between the two aim points.
		/// </summary>
		public bool LOS(Targetable a_other) {
			int layerMask = ~(TeamMaskToLayerMask(TeamType.All) | (1 << LayerMask.NameToLayer("Actor")));
			return !Physics.Linecast(AimPos, a_other.AimPos, layerMask);
		}

		/// <summary>
		/// The enabled, visible targetables of the teams in the mask whose centre is within a_radius,
		/// this one excluded.
		/// </summary>
		public IEnumerable<Targetable> EnumerateWithinRadius(float a_radius, TeamType a_teamMask) {
			Vector3 position = transform.position;
			foreach (var targetable in s_targetables.ToArray()) {
				if (targetable != this && targetable && targetable.enabled && !targetable.hidden
					&& (targetable.team & a_teamMask) != 0
					&& Vector3.Distance(position, targetable.transform.position) <= a_radius) {
					yield return targetable;
				}
			}
		}

		public IEnumerable<Targetable> EnumerateWithinRadiusLOS(float a_radius, TeamType a_teamMask) {
			foreach (var targetable in EnumerateWithinRadius(a_radius, a_teamMask)) {
				if (LOS(targetable)) yield return targetable;
			}
		}

		/// <summary>
		/// The nearest one within a_radius that a_viewer can see, or null.
		/// </summary>
		public Targetable FindNearestLOS(float a_radius, TeamType a_teamMask, Targetable a_viewer) {
			Targetable nearest = null;
			float nearestDistance = float.MaxValue;
			foreach (var targetable in EnumerateWithinRadius(a_radius, a_teamMask)) {
				float distance = Distance(targetable);
				if (distance < nearestDistance && a_viewer.LOS(targetable)) {
					nearest = targetable;
					nearestDistance = distance;
				}
			}
			return nearest;
		}

		/// <summary>
		/// A hidden copy of this point, which stays where it is when this one moves.
		/// </summary>
		public Targetable Clone() {
			var go = new GameObject(name + " (Clone)");
			go.transform.position = transform.position;
			go.transform.rotation = transform.rotation;
			var clone = go.AddComponent<Targetable>();
			clone.radius = radius;
			clone.height = height;
			clone.aimOffset = aimOffset;
			clone.team = team;
			clone.hidden = hidden;
			return clone;
		}

		/// <summary>
		/// The actor's own slot, else the free slot nearest to its side of the target, else null
		/// when every slot is taken. A slot is free when nobody holds it, or its holder is not
		/// attacking from it and has turned to another target.
		/// </summary>
		public Anchor AcquireAnchor(Actor a_actor, float a_range) {
			if (m_anchors == null) {
				m_anchors = new Anchor[AnchorCount];
				for (int i = 0; i < AnchorCount; ++i) {
					m_anchors[i] = new Anchor { Direction = Quaternion.Euler(0.0f, i * 360.0f / AnchorCount, 0.0f) * Vector3.forward };
				}
			}
			Vector3 side = a_actor.transform.position - transform.position;
			side.y = 0.0f;
			Anchor best = null;
			foreach (var anchor in m_anchors) {
				if (anchor.Actor == a_actor) {
					best = anchor;
					break;
				}
				bool free = !anchor.Actor || (!anchor.Locked && anchor.Actor.CurrentTarget != this);
				if (free && (best == null || Vector3.Angle(anchor.Direction, side) < Vector3.Angle(best.Direction, side))) {
					best = anchor;
				}
			}
			if (best != null) {
				best.Actor = a_actor;
				best.Range = a_range;
			}
			return best;
		}

		public void ReleaseAnchor(Actor a_actor) {
			if (m_anchors == null) return;
			foreach (var anchor in m_anchors) {
				if (anchor.Actor == a_actor) {
					anchor.Actor = null;
					anchor.Locked = false;
				}
			}
		}

		/// <summary>
		/// The point of the actor's anchor slot, or this position when it holds none.
		/// </summary>
		public Vector3 GetMoveDestination(Actor a_actor) {
			if (m_anchors != null) {
				foreach (var anchor in m_anchors) {
					if (anchor.Actor == a_actor) return transform.position + anchor.Direction * anchor.Range;
				}
			}
			return transform.position;
		}

		/// <summary>
		/// Taps, fields and traps find a visible targetable through a trigger capsule of its size
		/// on its team's layer ("Player" for the player), made here once the spawner has set it up.
		/// </summary>
		void Start() {
			if (hidden) return;
			var go = new GameObject("TargetableTrigger");
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			var capsule = go.AddComponent<CapsuleCollider>();
			capsule.isTrigger = true;
			capsule.radius = radius;
			capsule.height = height;
			capsule.center = new Vector3(0.0f, height * 0.5f, 0.0f);
			m_trigger = go.AddComponent<TargetableTrigger>();
			m_trigger.targetable = this;
		}

		/// <summary>
		/// Keeps the trigger on the team's layer, since confusion and summons change the team.
		/// </summary>
		void Update() {
			int layer = LayerMask.NameToLayer(team.ToString());
			if (m_trigger && layer >= 0) m_trigger.gameObject.layer = layer;
		}

		void OnEnable() {
			s_targetables.Add(this);
		}

		void OnDisable() {
			s_targetables.Remove(this);
		}
	}
}
