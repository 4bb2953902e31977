// Unity engine stand-in: Material (named shader properties: colours, floats, textures and their offsets) and Shader.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Shader shaderRef;
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public Material(Shader shader) { shaderRef = shader; }

		/// <summary>A copy of the source material: same shader, name and property values.</summary>
		public Material(Material source)
		{
			name = source.name;
			shaderRef = source.shaderRef;
			CopyProperties(source, this);
		}

		static void CopyProperties(Material from, Material to)
		{
			to.colors = new Dictionary<string, Color>(from.colors);
			to.floats = new Dictionary<string, float>(from.floats);
			to.textures = new Dictionary<string, Texture>(from.textures);
			to.offsets = new Dictionary<string, Vector2>(from.offsets);
		}

		public Shader shader { get { return shaderRef; } set { shaderRef = value; } }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		/// <summary>An unset colour reads white, as the shaders' colour properties default to.</summary>
		public Color GetColor(string propertyName) { return colors.TryGetValue(propertyName, out Color c) ? c : Color.white; }
		public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }

		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }

		public Texture GetTexture(string propertyName) { return textures.TryGetValue(propertyName, out Texture t) ? t : null; }
		public void SetTexture(string propertyName, Texture value) { textures[propertyName] = value; }

		public Vector2 GetTextureOffset(string propertyName) { return offsets.TryGetValue(propertyName, out Vector2 v) ? v : Vector2.zero; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }

		internal override Object CloneAsset()
		{
			Material copy = (Material)base.CloneAsset();
			CopyProperties(this, copy);
			return copy;
		}
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		static Shader() { Engine.WorldReset += () => { found.Clear(); globalMaximumLOD = int.MaxValue; }; }

		Shader(string name) { this.name = name; }

		/// <summary>Shaders with a LOD above this are skipped; set by the quality settings.</summary>
		public static int globalMaximumLOD = int.MaxValue;

		/// <summary>The shader of that name; the same one on every call.</summary>
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (!found.TryGetValue(name, out Shader s)) found[name] = s = new Shader(name);
			return s;
		}
	}
}
