// Unity engine stand-in: simulated time, advanced only by the host's frames.
namespace UnityEngine
{
	public static class Time
	{
		static float scaledTime, unscaled, fixedT, frameDelta;
		static bool inFixedStep;
		static int frames;

		public static float time { get { return inFixedStep ? fixedT : scaledTime; } }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
		public static float fixedTime { get { return fixedT; } }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		public static float unscaledTime { get { return unscaled; } }
		public static float realtimeSinceStartup { get { return unscaled; } }
		public static int frameCount { get { return frames; } }

		internal static void BeginFrame(float dt)
		{
			frames++;
			unscaled += dt;
			frameDelta = dt * timeScale;
			scaledTime += frameDelta;
		}

		/// <summary>Enters the next fixed step due by this frame's time; false (and back to frame time) when none is due.</summary>
		internal static bool NextFixedStep()
		{
			if (timeScale > 0f && fixedT + fixedDeltaTime <= scaledTime + 1e-5f)
			{
				fixedT += fixedDeltaTime;
				inFixedStep = true;
				return true;
			}
			inFixedStep = false;
			return false;
		}

		internal static void Reset()
		{
			scaledTime = unscaled = fixedT = frameDelta = 0f;
			frames = 0; inFixedStep = false;
			fixedDeltaTime = 0.02f; timeScale = 1f;
		}
	}
}
