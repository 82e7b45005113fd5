// Stand-in for the Unity engine (written from the game's callers): rendering with no picture. Renderers, materials and
// textures keep their values; a Camera projects screen points to rays and gives its frustum; Gizmos draw nothing.
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	// A blank texture: size only, no pixels.
	public class Texture2D : Texture
	{
		internal Texture2D() { }

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public sealed class Shader : Object
	{
	}

	public class Material : Object
	{
		public Material(Material source)
		{
			color = source.color;
			mainTexture = source.mainTexture;
			shader = source.shader;
			name = source.name;
		}

		internal Material() { }

		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
	}

	public class Renderer : Component
	{
		[NonSerialized] Material[] m_materials;
		[NonSerialized] Material[] m_sharedMaterials = new Material[0];

		internal override void CopyEngineState(Component source)
		{
			m_sharedMaterials = ((Renderer)source).m_sharedMaterials;
		}

		public bool enabled { get; set; } = true;
		public bool useLightProbes { get; set; }
		public Transform lightProbeAnchor { get; set; }

		public Material sharedMaterial
		{
			get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
			set { m_sharedMaterials = new[] { value }; m_materials = null; }
		}

		// As in Unity, reading material makes this renderer's own copy of the shared one.
		public Material material
		{
			get
			{
				Material[] m = materials;
				return m.Length > 0 ? m[0] : null;
			}
			set { sharedMaterial = value; m_materials = new[] { value }; }
		}

		public Material[] materials
		{
			get
			{
				if (m_materials == null)
				{
					if (m_sharedMaterials.Length == 0)
						m_sharedMaterials = new[] { new Material { name = "Default-Diffuse" } };
					m_materials = new Material[m_sharedMaterials.Length];
					for (int i = 0; i < m_materials.Length; i++)
						m_materials[i] = m_sharedMaterials[i] != null ? new Material(m_sharedMaterials[i]) { name = m_sharedMaterials[i].name + " (Instance)" } : null;
				}
				return (Material[])m_materials.Clone();
			}
			set
			{
				m_materials = value ?? new Material[0];
				m_sharedMaterials = (Material[])m_materials.Clone();
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
	}

	public class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
		/// <summary>
		/// ClearParticles has an empty body in this stub; in Unity it removes the emitter's live
		/// particles.
		/// </summary>
		public void ClearParticles() { }
	}

	public class ParticleSystem : Component
	{
		/// <summary>
		/// Play, Stop and Clear have empty bodies here, so no particles are ever made or removed,
		/// unlike Unity's ParticleSystem.
		/// </summary>
		public void Play() { }
		public void Stop() { }
		public void Clear() { }
	}

	public sealed class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public float aspect { get { return pixelHeight > 0 ? pixelWidth / (float)pixelHeight : 1f; } }
		public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
		public int pixelHeight { get { return (int)(Screen.height * rect.height); } }

		// The first enabled camera tagged MainCamera (Unity 4's Camera.main).
		public static Camera main
		{
			get
			{
				foreach (Object o in Engine.FindAll(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.CompareTag("MainCamera"))
						return c;
				}
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }

		// Screen pixels (origin bottom-left) to a ray from the camera.
		public Ray ScreenPointToRay(Vector3 position)
		{
			// The viewport's offset (rect.x, rect.y) is not subtracted in this stub, unlike Unity,
			// which takes screen points relative to an offset viewport.
			float nx = (position.x / Mathf.Max(1, pixelWidth)) * 2f - 1f;
			float ny = (position.y / Mathf.Max(1, pixelHeight)) * 2f - 1f;
			Transform t = transform;
			if (orthographic)
			{
				Vector3 origin = t.position + t.right * (nx * orthographicSize * aspect) + t.up * (ny * orthographicSize);
				return new Ray(origin + t.forward * nearClipPlane, t.forward);
			}
			float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 dir = t.forward + t.right * (nx * tan * aspect) + t.up * (ny * tan);
			return new Ray(t.position + dir.normalized * nearClipPlane, dir);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
			float nx, ny;
			if (orthographic)
			{
				nx = local.x / (orthographicSize * aspect);
				ny = local.y / orthographicSize;
			}
			else
			{
				float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				float z = Mathf.Abs(local.z) < 1E-6f ? 1E-6f : local.z;
				nx = local.x / (z * tan * aspect);
				ny = local.y / (z * tan);
			}
			return new Vector3((nx + 1f) * 0.5f * pixelWidth, (ny + 1f) * 0.5f * pixelHeight, local.z);
		}
	}

	public sealed class GeometryUtility
	{
		// Left, right, bottom, top, near, far; normals point into the frustum.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Transform t = camera.transform;
			Vector3 p = t.position, f = t.forward, r = t.right, u = t.up;
			// The planes always come from the perspective field of view here, even for an
			// orthographic camera, where Unity gives the box-shaped orthographic volume.
			float tanV = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad), tanH = tanV * camera.aspect;
			Plane[] planes = new Plane[6];
			planes[0] = new Plane(Vector3.Cross(u, f - r * tanH).normalized, p);
			planes[1] = new Plane(Vector3.Cross(f + r * tanH, u).normalized, p);
			planes[2] = new Plane(Vector3.Cross(f - u * tanV, r).normalized, p);
			planes[3] = new Plane(Vector3.Cross(r, f + u * tanV).normalized, p);
			planes[4] = new Plane(f, p + f * camera.nearClipPlane);
			planes[5] = new Plane(-f, p + f * camera.farClipPlane);
			return planes;
		}

		// True when the box is inside or crosses every plane.
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 c = bounds.center, e = bounds.extents;
			foreach (Plane plane in planes)
			{
				Vector3 n = plane.normal;
				float r = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
				if (plane.GetDistanceToPoint(c) + r < 0f)
					return false;
			}
			return true;
		}
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public enum TouchScreenKeyboardType
	{
	}
}
