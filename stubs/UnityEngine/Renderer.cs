// Unity engine stand-in: Renderer with its materials; reading `material` gives the renderer its own instance, as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool isEnabled = true;
		[SerializeField] Material[] mats = new Material[0];
		// Materials this renderer made for itself by reading `material`; a clone makes its own again.
		readonly List<Material> instances = new List<Material>();

		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

		public Material sharedMaterial
		{
			get { return mats.Length > 0 ? mats[0] : null; }
			set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])mats.Clone(); }
			set { mats = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		/// <summary>This renderer's own copy of its first material, made on the first read.</summary>
		public Material material
		{
			get { return mats.Length > 0 ? Instance(0) : null; }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Material[] result = new Material[mats.Length];
				for (int i = 0; i < mats.Length; i++) result[i] = Instance(i);
				return result;
			}
			set { sharedMaterials = value; }
		}

		Material Instance(int index)
		{
			Material m = mats[index];
			if (m == null || instances.Contains(m)) return m;
			Material copy = new Material(m);
			copy.name = m.name + " (Instance)";
			instances.Add(copy);
			mats[index] = copy;
			return copy;
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
}
