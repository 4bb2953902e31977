// Unity engine stand-in: QualitySettings (the global rendering settings the game sets) and BlendWeights.
namespace UnityEngine
{
	public enum BlendWeights { OneBone = 1, TwoBones = 2, FourBones = 4 }

	public static class QualitySettings
	{
		static int aa;

		static QualitySettings() { Engine.WorldReset += () => { aa = 0; masterTextureLimit = 0; blendWeights = BlendWeights.FourBones; }; }

		/// <summary>Samples per pixel: 0, 2, 4 or 8; other values go down to the nearest of those.</summary>
		public static int antiAliasing
		{
			get { return aa; }
			set { aa = value >= 8 ? 8 : value >= 4 ? 4 : value >= 2 ? 2 : 0; }
		}

		/// <summary>Mip levels skipped on every texture (0 = full resolution).</summary>
		public static int masterTextureLimit;

		public static BlendWeights blendWeights = BlendWeights.FourBones;
	}
}
