// Stand-in for the Unity engine (written from the game's callers): colliders and casts against their bounds, layers,
// rigid bodies and joints (stored values), and a flat NavMesh on which an agent walks straight to its destination.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		// Layer names: Unity's built-in ones; the host names the game's layers (Engine.LayerNames).
		internal static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_names, layerName); }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
	}

	public class PhysicMaterial : Object
	{
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public PhysicMaterial material { get; set; }

		// Local box (centre and size) before the transform's scale; each collider kind gives its own.
		internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.one); } }

		// World axis-aligned box around the collider.
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBox;
				Transform t = transform;
				Bounds world = new Bounds(t.TransformPoint(local.center), Vector3.zero);
				Vector3 e = local.extents;
				for (int i = 0; i < 8; i++)
					world.Encapsulate(t.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return world;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
		internal override Bounds LocalBox { get { return new Bounds(center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override Bounds LocalBox { get { return new Bounds(center, Vector3.one * radius * 2f); } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		// 0 = x, 1 = y, 2 = z.
		public int direction { get; set; } = 1;

		internal override Bounds LocalBox
		{
			get
			{
				Vector3 size = Vector3.one * radius * 2f;
				size[direction] = Mathf.Max(height, radius * 2f);
				return new Bounds(center, size);
			}
		}
	}

	public sealed class Physics
	{
		public const int AllLayers = -1;

		static Dictionary<(int, int), (Collider, Collider)> s_touching = new Dictionary<(int, int), (Collider, Collider)>();

		// After each FixedUpdate: OnTriggerEnter/OnTriggerExit(Collider other) to both objects when a trigger's bounds
		// start or stop overlapping another collider's, as long as one of the two has a Rigidbody (on it or a parent).
		internal static void StepTriggers()
		{
			List<Collider> all = new List<Collider>(Colliders(AllLayers));
			Dictionary<(int, int), (Collider, Collider)> now = new Dictionary<(int, int), (Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && (HasBody(a) || HasBody(b)) && a.bounds.Intersects(b.bounds))
						now[a.m_instanceId < b.m_instanceId ? (a.m_instanceId, b.m_instanceId) : (b.m_instanceId, a.m_instanceId)] = (a, b);
				}
			Dictionary<(int, int), (Collider, Collider)> before = s_touching;
			s_touching = now;
			foreach (KeyValuePair<(int, int), (Collider, Collider)> pair in now)
				if (!before.ContainsKey(pair.Key))
					Touch(pair.Value, "OnTriggerEnter");
			foreach (KeyValuePair<(int, int), (Collider, Collider)> pair in before)
				if (!now.ContainsKey(pair.Key))
					Touch(pair.Value, "OnTriggerExit");
		}

		static bool HasBody(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.m_parent)
				if (t.gameObject.GetComponent<Rigidbody>() != null)
					return true;
			return false;
		}

		static void Touch((Collider, Collider) pair, string message)
		{
			if (pair.Item1 && pair.Item2)
				Messages.Send(pair.Item1.gameObject, message, pair.Item2);
			if (pair.Item1 && pair.Item2)
				Messages.Send(pair.Item2.gameObject, message, pair.Item1);
		}

		static IEnumerable<Collider> Colliders(int layerMask)
		{
			foreach (Object o in Engine.FindAll(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
					yield return c;
			}
		}

		internal static RaycastHit MakeHit(Collider c, Ray ray, float d)
		{
			RaycastHit hit = new RaycastHit();
			hit.collider = c;
			hit.distance = d;
			hit.point = ray.GetPoint(d);
			Bounds b = c.bounds;
			Vector3 local = hit.point - b.center, e = b.extents, n = Vector3.zero;
			float best = -1f;
			for (int i = 0; i < 3; i++)
			{
				float f = e[i] > 0f ? Mathf.Abs(local[i]) / e[i] : 0f;
				if (f > best)
				{
					best = f;
					n = Vector3.zero;
					n[i] = Mathf.Sign(local[i]);
				}
			}
			hit.normal = n;
			return hit;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask))
				if (c.bounds.IntersectRay(ray, out float d) && d <= distance)
					hits.Add(MakeHit(c, ray, d));
			return hits.ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (RaycastHit h in RaycastAll(ray, distance, layerMask))
				if (!found || h.distance < hitInfo.distance)
				{
					hitInfo = h;
					found = true;
				}
			return found;
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			return Raycast(new Ray(start, end - start), out hitInfo, Vector3.Distance(start, end), layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { return Linecast(start, end, out RaycastHit hit, layerMask); }
	}

	public enum ForceMode
	{
		Impulse = 1,
		VelocityChange = 2
	}

	public enum CollisionDetectionMode
	{
	}

	[Flags]
	public enum RigidbodyConstraints
	{
	}

	public enum RigidbodyInterpolation
	{
	}

	// Values are kept; nothing is simulated.
	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public Vector3 velocity { get; set; }
		public CollisionDetectionMode collisionDetectionMode { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (!isKinematic && (mode == ForceMode.Impulse || mode == ForceMode.VelocityChange))
				velocity += mode == ForceMode.Impulse ? force / Mathf.Max(mass, 1E-4f) : force;
		}
	}

	public struct SoftJointLimit
	{
	}

	public struct JointDrive
	{
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody { get; set; }
		public Vector3 anchor { get; set; }
		public Vector3 axis { get; set; } = Vector3.right;
		public float breakForce { get; set; } = Mathf.Infinity;
		public float breakTorque { get; set; } = Mathf.Infinity;
	}

	public class CharacterJoint : Joint
	{
		public Vector3 swingAxis { get; set; } = Vector3.up;
		public SoftJointLimit lowTwistLimit { get; set; }
		public SoftJointLimit highTwistLimit { get; set; }
		public SoftJointLimit swing1Limit { get; set; }
		public SoftJointLimit swing2Limit { get; set; }
		public JointDrive rotationDrive { get; set; }
		public Quaternion targetRotation { get; set; } = Quaternion.identity;
		public Vector3 targetAngularVelocity { get; set; }
	}

	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
	}

	public enum ObstacleAvoidanceType
	{
		NoObstacleAvoidance = 0,
		LowQualityObstacleAvoidance = 1,
		HighQualityObstacleAvoidance = 4
	}

	// The whole ground is walkable and open: a sampled point is the point itself.
	public sealed class NavMesh
	{
		public const int AllAreas = -1;

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			// maxDistance and areaMask are ignored, and the call always succeeds with the point
			// unchanged. Unity moves the point onto the nearest NavMesh surface within maxDistance
			// and returns false when none is found.
			hit = new NavMeshHit { position = sourcePosition };
			return true;
		}

		public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
		{
			// The line is always reported as unblocked, with the hit at the target. Unity returns
			// true when the line reaches a NavMesh edge and puts hit.position at that edge.
			hit = new NavMeshHit { position = targetPosition };
			return false;
		}
	}

	// Walks straight to its destination at its speed each frame (Engine.Step), stopping at stoppingDistance.
	public class NavMeshAgent : Behaviour
	{
		[NonSerialized] Vector3 m_destination;
		[NonSerialized] bool m_hasPath;
		[NonSerialized] bool m_stopped;
		[NonSerialized] Vector3 m_velocity;
		[NonSerialized] Vector3? m_nextPosition;

		public float speed { get; set; } = 3.5f;
		public float angularSpeed { get; set; } = 120f;
		public float acceleration { get; set; } = 8f;
		public float stoppingDistance { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
		public int walkableMask { get; set; } = -1;

		public Vector3 destination { get { return m_destination; } set { SetDestination(value); } }
		public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; } }
		public Vector3 nextPosition { get { return m_nextPosition ?? transform.position; } set { m_nextPosition = value; } }

		public bool SetDestination(Vector3 target)
		{
			// Always accepted. Unity's SetDestination returns false when a path to the target
			// cannot be requested on the NavMesh.
			m_destination = target;
			m_hasPath = true;
			return true;
		}

		public void Stop() { Stop(false); }

		public void Stop(bool stopUpdates)
		{
			m_stopped = true;
			m_velocity = Vector3.zero;
		}

		public void Resume() { m_stopped = false; }

		public void ResetPath()
		{
			m_hasPath = false;
			m_velocity = Vector3.zero;
		}

		public bool Raycast(Vector3 targetPosition, out NavMeshHit hit) { return NavMesh.Raycast(nextPosition, targetPosition, out hit, walkableMask); }

		internal override void EngineUpdate(float dt)
		{
			if (!enabled)
				return;
			if (updatePosition)
				m_nextPosition = null;
			if (!m_hasPath || m_stopped || dt <= 0f)
			{
				if (!m_stopped && !m_hasPath)
				{
					// A velocity set without a path (a push) moves the agent for this frame.
					if (dt > 0f && m_velocity != Vector3.zero)
					{
						m_nextPosition = nextPosition + m_velocity * dt;
						if (updatePosition)
							transform.position = m_nextPosition.Value;
					}
					m_velocity = Vector3.zero;
				}
				return;
			}
			Vector3 pos = nextPosition;
			float left = Vector3.Distance(pos, m_destination) - stoppingDistance;
			if (left <= 1E-4f)
			{
				m_velocity = Vector3.zero;
				return;
			}
			// The agent moves at full speed from its first frame and faces its horizontal velocity
			// at once. acceleration, angularSpeed, radius and obstacleAvoidanceType are never
			// read. Unity's agent speeds up at acceleration, turns at angularSpeed, and steers
			// around obstacles and other agents.
			Vector3 next = Vector3.MoveTowards(pos, m_destination, Mathf.Min(speed * dt, left));
			m_velocity = (next - pos) / dt;
			m_nextPosition = next;
			if (updatePosition)
				transform.position = next;
			Vector3 flat = new Vector3(m_velocity.x, 0f, m_velocity.z);
			if (updateRotation && flat.sqrMagnitude > 1E-8f)
				transform.rotation = Quaternion.LookRotation(flat);
		}
	}
}
