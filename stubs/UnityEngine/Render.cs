// Stand-in for the Unity 4 engine (UnityEngine): renderers, materials, shaders, textures, render
// settings and the immediate drawing APIs. Plain state only: nothing is drawn, no pixels are shaded.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	// A mesh-like renderer: materials (shared vs per-renderer copies, as in Unity), enabled, bounds.
	public class Renderer : Component
	{
		// Arrays are replaced, never changed in place, so a copied renderer never writes into ours.
		Material[] shared = new Material[0];

		public bool enabled { get; set; } = true;

		public Material sharedMaterial {
			get { return shared.Length > 0 ? shared[0] : null; }
			set { var m = (Material[])shared.Clone(); if (m.Length == 0) m = new Material[1]; m[0] = value; shared = m; }
		}

		public Material[] sharedMaterials {
			get { return (Material[])shared.Clone(); }
			set { shared = (Material[])value.Clone(); }
		}

		// First access copies the shared material into one owned by this renderer; later accesses
		// return that copy. A renderer without any material gets a default one.
		public Material material {
			get {
				if (shared.Length == 0) { shared = new[] { new Material(Shader.Find("Diffuse")) { name = "Default-Diffuse" } }; }
				if (shared[0] != null && shared[0].owner != this) { shared = Instanced(0); }
				return shared[0];
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials {
			get {
				var m = shared;
				for (int i = 0; i < m.Length; i++) {
					if (m[i] != null && m[i].owner != this) { shared = Instanced(i); m = shared; }
				}
				return (Material[])m.Clone();
			}
			set { shared = (Material[])value.Clone(); }
		}

		Material[] Instanced(int i)
		{
			var m = (Material[])shared.Clone();
			m[i] = new Material(m[i]) { name = m[i].name + " (Instance)", owner = this };
			return m;
		}

		// The world box of a unit mesh: centred on the transform, sized by its world scale.
		public Bounds bounds {
			get {
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		// Visible when enabled and the bounds' sphere touches the view of an enabled camera.
		public bool isVisible {
			get {
				if (!enabled) return false;
				Bounds b = bounds;
				foreach (Camera c in Object.FindObjectsOfType(typeof(Camera))) {
					if (c.enabled && c.SeesSphere(b.center, b.extents.magnitude)) return true;
				}
				return false;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer { }

	// Line points are kept (2 by default, as in Unity).
	public class LineRenderer : Renderer
	{
		internal Vector3[] positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	// Holds its properties by name: colours, floats, textures and texture offsets.
	public class Material : Object
	{
		internal Renderer owner;
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public Shader shader { get; set; }

		public Material(Shader shader)
		{
			this.shader = shader;
			name = string.Empty;
			colors["_Color"] = Color.white;
		}

		// A material from shader source text: the shader takes the name the source declares.
		public Material(string contents) : this(new Shader { name = Regex.Match(contents, "Shader\\s*\"([^\"]*)\"").Groups[1].Value }) { }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }

		public Color GetColor(string propertyName) { Color c; colors.TryGetValue(propertyName, out c); return c; }

		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }

		public float GetFloat(string propertyName) { float f; floats.TryGetValue(propertyName, out f); return f; }

		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }

		public Texture GetTexture(string propertyName) { Texture t; textures.TryGetValue(propertyName, out t); return t; }

		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }

		public Vector2 GetTextureOffset(string propertyName) { Vector2 o; offsets.TryGetValue(propertyName, out o); return o; }

		public bool SetPass(int pass) { return true; }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		// Every shader name exists in the stand-in; one Shader object per name.
		public static Shader Find(string name)
		{
			Shader s;
			if (!found.TryGetValue(name, out s)) { found[name] = s = new Shader { name = name }; }
			return s;
		}

		public bool isSupported { get { return true; } }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	// Keeps its pixels as a Color[] (row by row from the bottom, as Unity does).
	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			name = string.Empty;
			Resize(width, height);
		}

		void Resize(int w, int h)
		{
			width = w;
			height = h;
			pixels = new Color[w * h];
		}

		public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }

		public Color GetPixel(int x, int y) { return pixels[y * width + x]; }

		// Filtered colour at normalized coordinates (u, v), following the wrap mode at the edges.
		public Color GetPixelBilinear(float u, float v)
		{
			float x = u * width - 0.5f, y = v * height - 0.5f;
			int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
			float fx = x - x0, fy = y - y0;
			return Color.Lerp(Color.Lerp(Texel(x0, y0), Texel(x0 + 1, y0), fx), Color.Lerp(Texel(x0, y0 + 1), Texel(x0 + 1, y0 + 1), fx), fy);
		}

		Color Texel(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Clamp) { x = Math.Max(0, Math.Min(width - 1, x)); y = Math.Max(0, Math.Min(height - 1, y)); }
			else { x = ((x % width) + width) % width; y = ((y % height) + height) % height; }
			return pixels[y * width + x];
		}

		public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }

		public void Apply() { }

		// Takes the size of a PNG from its IHDR header; the pixels stay blank (nothing is decoded).
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G') return false;
			Resize(BigEndian(data, 16), BigEndian(data, 20));
			return true;
		}

		static int BigEndian(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			name = string.Empty;
			this.width = width;
			this.height = height;
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) { return new RenderTexture(width, height, depthBuffer); }

		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	// Image blits draw nothing in the stand-in.
	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }

		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }

		public static void BlitMultiTap(Texture source, RenderTexture dest, Material mat, params Vector2[] offsets) { }
	}

	// Immediate-mode drawing: nothing is drawn.
	public static class GL
	{
		public const int QUADS = 7;

		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void TexCoord3(float x, float y, float z) { }
		public static void Vertex3(float x, float y, float z) { }
	}

	// Editor gizmos: nothing is drawn.
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
	}

	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; }
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static float fogDensity { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
		public static Color ambientLight { get; set; }
		public static Material skybox { get; set; }
	}

	public class Light : Behaviour { }

	public class LensFlare : Behaviour { }
}
