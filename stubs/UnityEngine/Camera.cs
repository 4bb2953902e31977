// Unity engine stand-in: Camera (perspective projection onto the screen) and Screen (a fixed 1024x768 display).
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		[SerializeField] float m_FieldOfView = 60f;
		[SerializeField] float m_NearClip = 0.3f;
		[SerializeField] float m_FarClip = 1000f;
		[SerializeField] float m_Depth = 0f;
		[SerializeField] int m_CullingMask = -1;

		/// <summary>Vertical field of view in degrees.</summary>
		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public float farClipPlane { get { return m_FarClip; } set { m_FarClip = value; } }
		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }

		/// <summary>The first enabled camera in the scene tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (Component c in Engine.Components())
					if (c is Camera cam && !cam.destroyed && cam.enabled && cam.gameObject.inScene && cam.gameObject.activeInHierarchy && cam.gameObject.tag == "MainCamera")
						return cam;
				return null;
			}
		}

		float TanHalf { get { return (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad); } }
		static float Aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>The view-space direction (z = 1) through a screen point.</summary>
		Vector3 ViewDirection(Vector3 screen)
		{
			float tan = TanHalf;
			return new Vector3((screen.x / Screen.width * 2f - 1f) * tan * Aspect, (screen.y / Screen.height * 2f - 1f) * tan, 1f);
		}

		/// <summary>The ray from the near plane through the screen point (pixels, origin bottom-left).</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Transform t = transform;
			Quaternion rot = t.rotation;
			Vector3 dir = ViewDirection(position);
			return new Ray(t.position + rot * (dir * m_NearClip), rot * dir);
		}

		/// <summary>Screen pixels of a world point (origin bottom-left); z is its distance along the view direction.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 v = Quaternion.Inverse(t.rotation) * (position - t.position);
			float tan = TanHalf;
			float x = v.x / (v.z * tan * Aspect), y = v.y / (v.z * tan);
			return new Vector3((x * 0.5f + 0.5f) * Screen.width, (y * 0.5f + 0.5f) * Screen.height, v.z);
		}

	}

	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		/// <summary>What the device does about dimming: SleepTimeout.NeverSleep keeps it on.</summary>
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}
}
