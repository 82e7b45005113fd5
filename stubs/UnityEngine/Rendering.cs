// Stand-in for the Unity engine (written from the game's callers): rendering with no picture. Renderers, materials and
// textures keep their values; a Camera projects screen points to rays and gives its frustum; Gizmos draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public enum FilterMode
	{
		Point,
		Bilinear,
		Trilinear
	}

	public enum TextureWrapMode
	{
		Repeat,
		Clamp
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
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

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
		public void Apply() { }
		public void SetPixel(int x, int y, Color color) { }
		public Color GetPixel(int x, int y) { return Color.clear; }
	}

	public sealed class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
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

		public Material(Shader shader) { this.shader = shader; }

		internal Material() { }

		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;
		public int renderQueue { get; set; }
		public void SetColor(string propertyName, Color color) { if (propertyName == "_Color") this.color = color; }
		public void SetTexture(string propertyName, Texture texture) { if (propertyName == "_MainTex") mainTexture = texture; }
		public void SetFloat(string propertyName, float value) { }
		public bool HasProperty(string propertyName) { return propertyName == "_Color" || propertyName == "_MainTex"; }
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
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public bool useLightProbes { get; set; }
		public Transform lightProbeAnchor { get; set; }
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		// A bounds around the object's position: there is no mesh.
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

		public Material sharedMaterial
		{
			get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
			set { m_sharedMaterials = new[] { value }; m_materials = null; }
		}

		public Material[] sharedMaterials { get { return (Material[])m_sharedMaterials.Clone(); } set { m_sharedMaterials = value ?? new Material[0]; m_materials = null; } }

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
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
	}

	public class LineRenderer : Renderer
	{
	}

	public class ParticleRenderer : Renderer
	{
	}

	public class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
		public bool enabled { get; set; } = true;
		public int particleCount { get { return 0; } }
		public void ClearParticles() { }
		public void Emit() { }
		public void Emit(int count) { }
	}

	public class ParticleSystem : Component
	{
		[NonSerialized] bool m_playing;

		public bool isPlaying { get { return m_playing; } }
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public float duration { get; set; } = 5f;
		public int particleCount { get { return 0; } }
		public void Play() { m_playing = true; }
		public void Play(bool withChildren) { m_playing = true; }
		public void Stop() { m_playing = false; }
		public void Stop(bool withChildren) { m_playing = false; }
		public void Pause() { m_playing = false; }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Emit(int count) { }
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public sealed class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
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

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Object o in Engine.FindAll(typeof(Camera)))
					if (((Camera)o).enabled)
						list.Add((Camera)o);
				return list.ToArray();
			}
		}

		// Screen pixels (origin bottom-left) to a ray from the camera.
		public Ray ScreenPointToRay(Vector3 position)
		{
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

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Ray r = ScreenPointToRay(position);
			float cos = Vector3.Dot(r.direction, transform.forward);
			return r.origin + r.direction * ((position.z - nearClipPlane) / Mathf.Max(cos, 1E-6f));
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 s = WorldToScreenPoint(position);
			return new Vector3(s.x / Mathf.Max(1, pixelWidth), s.y / Mathf.Max(1, pixelHeight), s.z);
		}
	}

	public sealed class GeometryUtility
	{
		// Left, right, bottom, top, near, far; normals point into the frustum.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Transform t = camera.transform;
			Vector3 p = t.position, f = t.forward, r = t.right, u = t.up;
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
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}

	public enum TouchScreenKeyboardType
	{
		Default,
		ASCIICapable,
		NumbersAndPunctuation,
		URL,
		NumberPad,
		PhonePad,
		NamePhonePad,
		EmailAddress
	}
}
