// Stand-in for Unity's cameras, renderers, meshes, materials and shaders (not the real engine): camera rays, clearing a render target, renderer bounds and material copies.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A camera: its pose comes from its transform; it "renders" by clearing its target to the background colour.</summary>
	public class Camera : Behaviour
	{
		// Distance of the near clip plane (Unity's default); rays start on it.
		const float NearClipPlane = 0.3f;

		/// <summary>Vertical field of view in degrees.</summary>
		public float fieldOfView = 60f;
		/// <summary>Colour the camera clears its target with (Unity's default blue, alpha 0).</summary>
		public Color backgroundColor = new Color(49f / 255f, 77f / 255f, 121f / 255f, 0f);
		/// <summary>When set, Render draws into this texture instead of the screen.</summary>
		public RenderTexture targetTexture;

		/// <summary>The first enabled camera on a live active object tagged "MainCamera", or null.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.Live<Camera>())
				{
					if (c.enabled && c.gameObject.CompareTag("MainCamera"))
						return c;
				}
				return null;
			}
		}

		int PixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		int PixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		/// <summary>A ray from the near plane through a screen point (pixels, origin bottom-left), using the camera's pose and field of view.</summary>
		public Ray ScreenPointToRay(Vector3 pos)
		{
			float w = Mathf.Max(1, PixelWidth);
			float h = Mathf.Max(1, PixelHeight);
			float aspect = w / h;
			float tanHalf = (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0);
			float nx = pos.x / w * 2f - 1f;
			float ny = pos.y / h * 2f - 1f;
			// Camera space: +z looks forward, +x right, +y up (left-handed, like Unity's view space).
			Vector3 local = new Vector3(nx * tanHalf * aspect, ny * tanHalf, 1f);
			Quaternion rot = transform.rotation;
			Vector3 dir = (rot * local).normalized;
			Vector3 origin = transform.position + rot * (local * NearClipPlane);
			return new Ray(origin, dir);
		}

		/// <summary>Renders once: fills the target texture with the background colour (nothing is drawn to the screen here).</summary>
		public void Render()
		{
			if (targetTexture == null)
			{
				Debug.Log("Camera.Render: " + name + " has no target texture; the screen is not kept by this stand-in.");
				return;
			}
			targetTexture.Fill(backgroundColor);
		}
	}

	/// <summary>Base of all renderers: visibility, materials and world bounds.</summary>
	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material[] m_Materials = new Material[0];
		// The material this renderer copied for itself through .material (not shared with clones).
		Material m_OwnMaterial;

		/// <summary>Whether the renderer is drawn.</summary>
		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		/// <summary>The first material, shared with every renderer that uses it.</summary>
		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0)
					m_Materials = new Material[1];
				m_Materials[0] = value;
			}
		}

		/// <summary>All materials (a copy of the array, as in Unity).</summary>
		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		/// <summary>The first material; the first read gives this renderer its own copy of the shared one.</summary>
		public Material material
		{
			get
			{
				Material shared = sharedMaterial;
				if (shared == null)
					return null;
				if (!ReferenceEquals(shared, m_OwnMaterial))
				{
					Material copy = new Material(shared);
					copy.name = shared.name + " (Instance)";
					m_Materials[0] = copy;
					m_OwnMaterial = copy;
				}
				return m_OwnMaterial;
			}
		}

		/// <summary>World-space box around the mesh: the mesh's local bounds moved through the transform, then boxed again.</summary>
		public Bounds bounds
		{
			get
			{
				Bounds local;
				if (!TryGetLocalBounds(out local))
					return new Bounds(transform.position, Vector3.zero);
				Vector3 c = local.center;
				Vector3 e = local.extents;
				Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
				Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3(
						c.x + ((i & 1) == 0 ? -e.x : e.x),
						c.y + ((i & 2) == 0 ? -e.y : e.y),
						c.z + ((i & 4) == 0 ? -e.z : e.z));
					Vector3 p = transform.TransformPoint(corner);
					min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
					max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		/// <summary>Local-space bounds of what this renderer draws: the mesh of the object's MeshFilter.</summary>
		internal virtual bool TryGetLocalBounds(out Bounds local)
		{
			MeshFilter mf = GetComponent<MeshFilter>();
			Mesh mesh = mf != null ? mf.sharedMesh : null;
			if (mesh == null)
			{
				local = default(Bounds);
				return false;
			}
			local = mesh.bounds;
			return true;
		}

		protected internal override void CopyFrom(Component src, Func<object, object> remap)
		{
			base.CopyFrom(src, remap);
			// A clone shares the original's materials; its own first .material read copies again.
			m_OwnMaterial = null;
		}
	}

	/// <summary>Draws the mesh of the object's MeshFilter.</summary>
	public class MeshRenderer : Renderer
	{
	}

	/// <summary>Draws a sprite, tinted by a colour.</summary>
	public class SpriteRenderer : Renderer
	{
		/// <summary>The sprite drawn.</summary>
		public Sprite sprite { get; set; }
		/// <summary>Tint (white by default).</summary>
		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
	}

	/// <summary>Holds the mesh a MeshRenderer draws.</summary>
	public class MeshFilter : Component
	{
		Mesh m_Mesh;
		Mesh m_OwnMesh;

		/// <summary>The mesh, shared with other filters.</summary>
		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}

		/// <summary>The mesh; reading it gives this filter its own copy first (as Unity does), setting it assigns it.</summary>
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null)
					return null;
				if (!ReferenceEquals(m_Mesh, m_OwnMesh))
				{
					Mesh copy = new Mesh();
					copy.name = m_Mesh.name + " Instance";
					copy.bounds = m_Mesh.bounds;
					m_Mesh = copy;
					m_OwnMesh = copy;
				}
				return m_Mesh;
			}
			set
			{
				m_Mesh = value;
			}
		}

		protected internal override void CopyFrom(Component src, Func<object, object> remap)
		{
			base.CopyFrom(src, remap);
			m_OwnMesh = null;
		}
	}

	/// <summary>A mesh asset; only its local bounding box is kept.</summary>
	public class Mesh : Object
	{
		/// <summary>Local-space bounding box of the vertices.</summary>
		public Bounds bounds { get; set; }
	}

	/// <summary>A shader, known by name.</summary>
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_ByName = new Dictionary<string, Shader>();

		public Shader(string shaderName)
		{
			name = shaderName;
		}

		/// <summary>The shader with that name (the same object each call while it lives).</summary>
		public static Shader Find(string name)
		{
			if (name == null)
				return null;
			Shader s;
			if (!s_ByName.TryGetValue(name, out s) || s == null)
			{
				s = new Shader(name);
				s_ByName[name] = s;
			}
			return s;
		}
	}

	/// <summary>A material: a shader and its named properties.</summary>
	public class Material : Object
	{
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		/// <summary>The shader this material draws with.</summary>
		public Shader shader { get; set; }

		public Material(Shader shader)
		{
			this.shader = shader;
			name = "";
		}

		/// <summary>A copy of another material: same shader, name and property values.</summary>
		public Material(Material source)
		{
			if (source == null)
				throw new ArgumentNullException("source");
			shader = source.shader;
			name = source.name;
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
		}

		/// <summary>The main colour ("_Color"; white until set, the shaders' default).</summary>
		public Color color
		{
			get
			{
				Color c;
				return m_Colors.TryGetValue("_Color", out c) ? c : new Color(1f, 1f, 1f, 1f);
			}
			set { m_Colors["_Color"] = value; }
		}

		/// <summary>The main texture ("_MainTex").</summary>
		public Texture mainTexture
		{
			get
			{
				Texture t;
				return m_Textures.TryGetValue("_MainTex", out t) ? t : null;
			}
			set { m_Textures["_MainTex"] = value; }
		}

		public void SetFloat(string name, float value)
		{
			m_Floats[name] = value;
		}

		/// <summary>A float property (0 until set).</summary>
		public float GetFloat(string name)
		{
			float v;
			return m_Floats.TryGetValue(name, out v) ? v : 0f;
		}

		protected internal override Object CloneAsset()
		{
			Material m = (Material)base.CloneAsset();
			m.m_Floats = new Dictionary<string, float>(m_Floats);
			m.m_Colors = new Dictionary<string, Color>(m_Colors);
			m.m_Textures = new Dictionary<string, Texture>(m_Textures);
			return m;
		}
	}
}
