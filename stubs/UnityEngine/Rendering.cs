// Stand-in for the Unity 4 engine: rendering as state only (renderers, materials, textures, shaders,
// cameras, lights, particles); nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Cubemap : Texture { }

	public class Shader : Object
	{
		internal static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

		public static void SetGlobalColor(string propertyName, Color color) { globals[propertyName] = color; }
		public static void SetGlobalFloat(string propertyName, float value) { globals[propertyName] = value; }
		public static void SetGlobalTexture(string propertyName, Texture tex) { globals[propertyName] = tex; }
		public static Color GetGlobalColor(string propertyName) { object v; return globals.TryGetValue(propertyName, out v) && v is Color ? (Color)v : new Color(0, 0, 0, 0); }
		public static void WarmupAllShaders() { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;

		public Material() { }

		public Material(Material source)
		{
			if (source == null) return;
			name = source.name;
			shader = source.shader;
			foreach (KeyValuePair<string, object> kv in source.props) props[kv.Key] = kv.Value;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public void SetColor(string propertyName, Color color) { props[propertyName] = color; }
		public Color GetColor(string propertyName) { object v; return props.TryGetValue(propertyName, out v) && v is Color ? (Color)v : Color.white; }
		public void SetTexture(string propertyName, Texture texture) { props[propertyName] = texture; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		/// <summary>Size of the drawn shape in local units (the stand-in has no meshes); bounds follows it.</summary>
		public Vector3 size = Vector3.one;
		bool instanced;

		public Material material
		{
			get
			{
				if (!instanced)
				{
					// The copy keeps the source material's name. Unity names the per-renderer
					// instance it creates with an " (Instance)" suffix.
					sharedMaterial = new Material(sharedMaterial);
					instanced = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; instanced = true; }
		}

		/// <summary>
		/// Rotation is ignored here: the box is centred on the object's position and only scaled.
		/// Unity's renderer bounds enclose the rotated mesh in world space.
		/// </summary>
		public Bounds bounds { get { Vector3 s = transform.lossyScale; return new Bounds(transform.position, new Vector3(size.x * s.x, size.y * s.y, size.z * s.z)); } }
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public float startWidth = 1f, endWidth = 1f;
		public List<Vector3> points = new List<Vector3>();

		public void SetVertexCount(int count)
		{
			while (points.Count < count) points.Add(Vector3.zero);
			if (points.Count > count) points.RemoveRange(count, points.Count - count);
		}

		public void SetPosition(int index, Vector3 position) { points[index] = position; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public class TrailRenderer : Renderer
	{
		public float time = 1f;
	}

	public class Mesh : Object
	{
		public int vertexCount;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public static class StaticBatchingUtility
	{
		/// <summary>Unity merges the meshes under staticBatchRoot; the stand-in has no meshes.</summary>
		public static void Combine(GameObject[] gos, GameObject staticBatchRoot) { }
	}

	public class Camera : Behaviour
	{
		public float depth;
		public Rect rect = new Rect(0, 0, 1, 1);
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;

		public float aspect { get { return Screen.width * rect.width / (Screen.height * rect.height); } }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			if (orthographic)
				return new Vector3(l.x / (2f * orthographicSize * aspect) + 0.5f, l.y / (2f * orthographicSize) + 0.5f, l.z);
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * l.z;
			if (h == 0) return new Vector3(0.5f, 0.5f, 0);
			return new Vector3(l.x / (h * aspect) * 0.5f + 0.5f, l.y / h * 0.5f + 0.5f, l.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * v.z;
			Vector3 l = new Vector3((v.x - 0.5f) * 2f * h * aspect, (v.y - 0.5f) * 2f * h, v.z);
			return transform.position + transform.rotation * l;
		}

		public Ray ScreenPointToRay(Vector3 s)
		{
			if (orthographic) return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), transform.forward);
			return new Ray(transform.position, ScreenToWorldPoint(new Vector3(s.x, s.y, 1f)) - transform.position);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			return ViewportToWorldPoint(new Vector3((s.x / Screen.width - rect.x) / rect.width, (s.y / Screen.height - rect.y) / rect.height, s.z));
		}
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
	}

	public class ParticleSystem : Component
	{
		public float emissionRate = 10f;
		public bool isPlaying;
		public int particleCount;

		/// <summary>
		/// The withChildren argument is ignored by Play and Clear. In Unity, passing true also
		/// plays or clears the particle systems on child objects.
		/// </summary>
		public void Play() { Play(true); }
		public void Play(bool withChildren) { isPlaying = true; }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { particleCount = 0; }
	}
}
