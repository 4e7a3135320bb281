// Stand-in for the Unity engine's input and screen: no key or button is ever down, no finger touches, the mouse rests at the origin.
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
	}

	public struct Touch
	{
		public TouchPhase phase { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
	}

	public static class Input
	{
		public static Vector3 mousePosition { get { return Vector3.zero; } }

		public static Touch[] touches { get { return new Touch[0]; } }

		public static int touchCount { get { return 0; } }

		/// No keyboard: no key is ever pressed.
		public static bool GetKeyDown(KeyCode key)
		{
			return false;
		}

		/// Clicks come as NGUI events (the host's "tap"), never as raw buttons.
		public static bool GetMouseButtonDown(int nButton)
		{
			return false;
		}

		public static bool GetMouseButtonUp(int nButton)
		{
			return false;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get { return 960; } }
		public static int height { get { return 640; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}
}
