// Unity engine stand-in: Texture and Texture2D (blank placeholder art of a size) and TextAsset (text made by the host).
using System;
using System.Text;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int w, h;
		public virtual int width { get { return w; } }
		public virtual int height { get { return h; } }
	}

	public class Texture2D : Texture
	{
		/// <summary>A blank texture of the given size (no larger than SystemInfo.maxTextureSize).</summary>
		public Texture2D(int width, int height)
		{
			if (width < 0 || height < 0 || width > SystemInfo.maxTextureSize || height > SystemInfo.maxTextureSize)
				throw new ArgumentException("Texture2D size " + width + "x" + height + " is outside 0.." + SystemInfo.maxTextureSize);
			w = width;
			h = height;
		}
	}

	public class TextAsset : Object
	{
		readonly string content;

		/// <summary>Host call: a text resource holding this text.</summary>
		public TextAsset(string text) { content = text ?? ""; }

		public string text { get { return content; } }
		public byte[] bytes { get { return Encoding.UTF8.GetBytes(content); } }
	}
}
