// Stands in for the Unity engine's rendering components and assets: Camera, Renderer (MeshRenderer,
// SkinnedMeshRenderer, LineRenderer, TrailRenderer, ParticleRenderer), MeshFilter, Mesh, Material, Shader,
// Texture/Texture2D, Light and the legacy particle components. Nothing is drawn: they keep their data, and
// Camera does the real perspective/orthographic projection from its transform and the Screen size.
// Renderer.material / MeshFilter.mesh give the component its own copy of the shared asset on first use (as Unity).
// Renderer.bounds: the mesh's bounds (MeshFilter / SkinnedMeshRenderer) placed by the transform; a missing
// or empty (blank placeholder) mesh counts as a unit cube at the transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;			// vertical, degrees
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;		// half the view height in world units
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
		public float[] layerCullDistances = new float[32];
		private float m_Aspect;					// 0: width/height of the screen

		public float aspect {
			get { return m_Aspect > 0f ? m_Aspect : (float)Screen.width / Screen.height; }
			set { m_Aspect = value; }
		}

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main {
			get {
				GameObject[] gos = GameObject.FindGameObjectsWithTag("MainCamera");
				if (gos == null) return null;
				foreach (GameObject go in gos) {
					Camera c = go.GetComponent(typeof(Camera)) as Camera;
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		// Half extents of the view at view-space depth z.
		private void HalfSize(float z, out float halfW, out float halfH) {
			halfH = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			halfW = halfH * aspect;
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float hw, hh;
			HalfSize(v.z, out hw, out hh);
			return new Vector3((v.x / hw + 1f) * 0.5f * Screen.width, (v.y / hh + 1f) * 0.5f * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) {
			float hw, hh;
			HalfSize(position.z, out hw, out hh);
			Vector3 v = new Vector3((position.x * 2f / Screen.width - 1f) * hw, (position.y * 2f / Screen.height - 1f) * hh, position.z);
			return transform.position + transform.rotation * v;
		}

		// The ray starts on the near plane.
		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 onNear = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.rotation * Vector3.forward : onNear - transform.position;
			return new Ray(onNear, dir.normalized);
		}
	}

	public class Renderer : Component
	{
		private bool m_Enabled = true;
		private Material[] m_Materials = new Material[0];
		[NonSerialized] private bool m_OwnMaterials;
		public bool castShadows = true;
		public bool receiveShadows = true;

		public bool enabled {
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		/// <summary>
		/// Here visibility depends only on the enabled flag and the object's active flag. In Unity,
		/// isVisible is true only while some camera actually renders the object.
		/// </summary>
		public bool isVisible { get { return m_Enabled && gameObject.active; } }

		public Material sharedMaterial {
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set {
				if (m_Materials.Length == 0) m_Materials = new Material[1];
				m_Materials[0] = value;
				m_OwnMaterials = false;
			}
		}

		public Material[] sharedMaterials {
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_OwnMaterials = false; }
		}

		// First use copies the shared materials for this renderer alone.
		public Material material {
			get { OwnMaterials(); return m_Materials[0]; }
			set {
				if (m_Materials.Length == 0) m_Materials = new Material[1];
				m_Materials[0] = value;
				m_OwnMaterials = true;
			}
		}

		public Material[] materials {
			get { OwnMaterials(); return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_OwnMaterials = true; }
		}

		private void OwnMaterials() {
			if (m_OwnMaterials && m_Materials.Length > 0) return;
			if (m_Materials.Length == 0) {
				m_Materials = new Material[] { new Material() };
			} else {
				for (int i = 0; i < m_Materials.Length; i++) {
					if (m_Materials[i] != null) {
						Material m = new Material(m_Materials[i]);
						m.name = m_Materials[i].name + " (Instance)";
						m_Materials[i] = m;
					}
				}
			}
			m_OwnMaterials = true;
		}

		internal virtual Mesh Internal_LocalMesh() {
			MeshFilter mf = GetComponent(typeof(MeshFilter)) as MeshFilter;
			return mf != null ? mf.sharedMesh : null;
		}

		// World-space axis-aligned bounds.
		public Bounds bounds {
			get {
				Mesh m = Internal_LocalMesh();
				if (m != null && m.bounds.size.sqrMagnitude > 0f)
					return Physics.Internal_WorldBounds(transform, m.bounds.center, m.bounds.size);
				return Physics.Internal_WorldBounds(transform, Vector3.zero, Vector3.one);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];

		internal override Mesh Internal_LocalMesh() {
			return sharedMesh;
		}
	}

	public class MeshFilter : Component
	{
		private Mesh m_Mesh;
		[NonSerialized] private bool m_OwnMesh;

		public Mesh sharedMesh {
			get { return m_Mesh; }
			set { m_Mesh = value; m_OwnMesh = false; }
		}

		// First use gives this filter its own copy of the shared mesh (or a new empty mesh).
		public Mesh mesh {
			get {
				if (m_Mesh == null) {
					m_Mesh = new Mesh();
				} else if (!m_OwnMesh) {
					m_Mesh = m_Mesh.Internal_Copy();
				}
				m_OwnMesh = true;
				return m_Mesh;
			}
			set { m_Mesh = value; m_OwnMesh = true; }
		}
	}

	public class Mesh : Object
	{
		private Vector3[] m_Vertices = new Vector3[0];
		private Vector3[] m_Normals = new Vector3[0];
		private Vector2[] m_Uv = new Vector2[0];
		private Color[] m_Colors = new Color[0];
		private List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
		private Bounds m_Bounds;

		public Mesh() {
		}

		internal Mesh Internal_Copy() {
			Mesh m = new Mesh();
			m.name = name + " Instance";
			m.m_Vertices = (Vector3[])m_Vertices.Clone();
			m.m_Normals = (Vector3[])m_Normals.Clone();
			m.m_Uv = (Vector2[])m_Uv.Clone();
			m.m_Colors = (Color[])m_Colors.Clone();
			m.m_SubMeshes = new List<int[]>(m_SubMeshes);
			m.m_Bounds = m_Bounds;
			return m;
		}

		// The array properties hand out copies, as Unity does.
		public Vector3[] vertices {
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}
		public Vector3[] normals {
			get { return (Vector3[])m_Normals.Clone(); }
			set { m_Normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}
		public Vector2[] uv {
			get { return (Vector2[])m_Uv.Clone(); }
			set { m_Uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}
		public Color[] colors {
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = value != null ? (Color[])value.Clone() : new Color[0]; }
		}
		public int vertexCount { get { return m_Vertices.Length; } }

		// All sub-meshes' triangles in one list; setting makes a single sub-mesh and recalculates the bounds.
		public int[] triangles {
			get {
				List<int> all = new List<int>();
				foreach (int[] t in m_SubMeshes) all.AddRange(t);
				return all.ToArray();
			}
			set {
				// The indices are stored without being checked against vertexCount. Unity rejects
				// a triangle array that refers to vertices out of range and logs an error instead
				// of setting it.
				m_SubMeshes = new List<int[]> { value != null ? (int[])value.Clone() : new int[0] };
				RecalculateBounds();
			}
		}

		public int subMeshCount {
			get { return m_SubMeshes.Count; }
			set {
				while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]);
				if (value >= 0 && m_SubMeshes.Count > value) m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value);
			}
		}

		public int[] GetTriangles(int submesh) {
			return (int[])m_SubMeshes[submesh].Clone();
		}

		public void SetTriangles(int[] triangles, int submesh) {
			if (submesh >= m_SubMeshes.Count) subMeshCount = submesh + 1;
			m_SubMeshes[submesh] = triangles != null ? (int[])triangles.Clone() : new int[0];
			RecalculateBounds();
		}

		public Bounds bounds {
			get { return m_Bounds; }
			set { m_Bounds = value; }
		}

		public void Clear() {
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Uv = new Vector2[0];
			m_Colors = new Color[0];
			m_SubMeshes = new List<int[]> { new int[0] };
			m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		public void RecalculateBounds() {
			if (m_Vertices.Length == 0) {
				m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			for (int i = 1; i < m_Vertices.Length; i++) b.Encapsulate(m_Vertices[i]);
			m_Bounds = b;
		}

		// Each vertex gets the normalised sum of the (area-weighted) normals of the triangles that use it.
		public void RecalculateNormals() {
			Vector3[] n = new Vector3[m_Vertices.Length];
			foreach (int[] tris in m_SubMeshes) {
				for (int i = 0; i + 2 < tris.Length; i += 3) {
					int a = tris[i], b = tris[i + 1], c = tris[i + 2];
					if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
					Vector3 f = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
					n[a] += f;
					n[b] += f;
					n[c] += f;
				}
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_Normals = n;
		}
	}

	public class Material : Object
	{
		private Shader m_Shader;
		// Named properties ("_Color", "_MainTex", ...), kept in two lists so a copy gets its own.
		private List<string> m_PropNames = new List<string>();
		private List<object> m_PropValues = new List<object>();

		public Material() {
			name = "Default-Material";
			m_Shader = Shader.Find("Diffuse");
		}

		public Material(Shader shader) {
			name = string.Empty;
			m_Shader = shader;
		}

		public Material(Material source) {
			name = source.name;
			m_Shader = source.m_Shader;
			m_PropNames = new List<string>(source.m_PropNames);
			m_PropValues = new List<object>(source.m_PropValues);
		}

		public Shader shader {
			get { return m_Shader; }
			set { m_Shader = value; }
		}

		private object GetProp(string propertyName) {
			int i = m_PropNames.IndexOf(propertyName);
			return i >= 0 ? m_PropValues[i] : null;
		}

		private void SetProp(string propertyName, object value) {
			int i = m_PropNames.IndexOf(propertyName);
			if (i >= 0) {
				m_PropValues[i] = value;
			} else {
				m_PropNames.Add(propertyName);
				m_PropValues.Add(value);
			}
		}

		public Color color {
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture {
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset {
			get { object o = GetProp("_MainTex.offset"); return o != null ? (Vector2)o : Vector2.zero; }
			set { SetProp("_MainTex.offset", value); }
		}

		public Vector2 mainTextureScale {
			get { object o = GetProp("_MainTex.scale"); return o != null ? (Vector2)o : new Vector2(1f, 1f); }
			set { SetProp("_MainTex.scale", value); }
		}

		// A colour never set reads as white.
		public Color GetColor(string propertyName) {
			object o = GetProp(propertyName);
			return o != null ? (Color)o : Color.white;
		}

		public void SetColor(string propertyName, Color color) {
			SetProp(propertyName, color);
		}

		public Texture GetTexture(string propertyName) {
			return GetProp(propertyName) as Texture;
		}

		public void SetTexture(string propertyName, Texture texture) {
			SetProp(propertyName, texture);
		}

		public float GetFloat(string propertyName) {
			object o = GetProp(propertyName);
			return o != null ? (float)o : 0f;
		}

		public void SetFloat(string propertyName, float value) {
			SetProp(propertyName, value);
		}

		public bool HasProperty(string propertyName) {
			// This is true only for property names that have been set on this material or copied
			// from its source. In Unity, HasProperty asks whether the material's shader declares
			// the property, whether or not a value was ever set.
			return m_PropNames.Contains(propertyName);
		}
	}

	public class Shader : Object
	{
		private static Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		public Shader() {
		}

		// Every name gives a shader of that name (the same one each time).
		public static Shader Find(string name) {
			// Unity's Shader.Find returns null for an unknown name, but here an unknown name gets
			// a new shader that is cached for later calls.
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s) || s == null) {
				s = new Shader();
				s.name = name;
				s_Shaders[name] = s;
			}
			return s;
		}
	}

	public enum TextureFormat
	{
		Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7
	}

	public class Texture : Object
	{
		protected int m_Width = 4;
		protected int m_Height = 4;
		public float mipMapBias;

		public virtual int width { get { return m_Width; } }
		public virtual int height { get { return m_Height; } }
	}

	// A blank texture is 4x4 (white) unless made with a size.
	public class Texture2D : Texture
	{
		private Color[] m_Pixels;
		public TextureFormat format = TextureFormat.ARGB32;

		public Texture2D() {
		}

		public Texture2D(int width, int height) {
			m_Width = width;
			m_Height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) {
			this.format = format;
		}

		private Color[] Pixels() {
			if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height) {
				m_Pixels = new Color[m_Width * m_Height];
				for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = Color.white;
			}
			return m_Pixels;
		}

		public Color GetPixel(int x, int y) {
			// Coordinates outside the texture are always clamped to the nearest edge pixel here.
			// Unity clamps or repeats them according to the texture's wrap mode.
			x = Mathf.Clamp(x, 0, m_Width - 1);
			y = Mathf.Clamp(y, 0, m_Height - 1);
			return Pixels()[y * m_Width + x];
		}

		public void SetPixel(int x, int y, Color color) {
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
			Pixels()[y * m_Width + x] = color;
		}

		public Color[] GetPixels() {
			return (Color[])Pixels().Clone();
		}

		public void SetPixels(Color[] colors) {
			Color[] p = Pixels();
			Array.Copy(colors, p, Math.Min(colors.Length, p.Length));
		}

		/// <summary>
		/// Both Apply overloads do nothing because pixel edits already live in the same array that
		/// GetPixel reads. In Unity, SetPixel and SetPixels changes reach rendering only after
		/// Apply uploads them.
		/// </summary>
		public void Apply() {
		}

		public void Apply(bool updateMipmaps) {
		}
	}

	public enum LightType
	{
		Spot = 0, Directional = 1, Point = 2
	}

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
		public float spotAngle = 30f;
		public int cullingMask = -1;
	}

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		private Vector3[] m_Positions = new Vector3[0];
		internal float m_StartWidth = 1f;
		internal float m_EndWidth = 1f;

		public void SetVertexCount(int count) {
			Array.Resize(ref m_Positions, Math.Max(0, count));
		}

		public void SetPosition(int index, Vector3 position) {
			if (index >= 0 && index < m_Positions.Length) m_Positions[index] = position;
		}

		public void SetWidth(float start, float end) {
			m_StartWidth = start;
			m_EndWidth = end;
		}
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
		public float startWidth = 1f;
		public float endWidth;
		public bool autodestruct;
	}

	// Legacy particle system: emitters keep their settings; no particles are made.
	public class ParticleEmitter : Component
	{
		private bool m_Enabled = true;
		public bool emit = true;
		public Vector3 worldVelocity;
		public Vector3 localVelocity;
		public float minEmission = 50f;
		public float maxEmission = 50f;
		public float minEnergy = 3f;
		public float maxEnergy = 3f;

		public bool enabled {
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		/// <summary>
		/// particleCount is always 0 and the Emit overloads do nothing. Unity's legacy emitter
		/// creates particles on Emit and counts them here.
		/// </summary>
		public int particleCount { get { return 0; } }

		public void Emit() {
		}

		public void Emit(int count) {
		}

		public void ClearParticles() {
		}
	}

	public class ParticleAnimator : Component
	{
		public Vector3 force;
		public bool autodestruct;
		public bool doesAnimateColor = true;
		public float damping = 1f;
	}

	public class ParticleRenderer : Renderer
	{
	}
}
