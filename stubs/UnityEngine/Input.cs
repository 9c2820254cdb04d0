// Stand-in for the Unity engine, so the game's code runs without it.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
		JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	// position: pixels, origin at the bottom-left of the screen
	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	// This frame's input, set by Host before the frame and cleared after it.
	public static class Input
	{
		internal static HashSet<KeyCode> s_down = new();
		internal static List<Touch> s_touches = new();

		public static bool anyKeyDown => s_down.Count > 0 || s_touches.Exists(t => t.phase == TouchPhase.Began);
		public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
		public static bool GetKey(KeyCode key) => s_down.Contains(key);
		public static int touchCount => s_touches.Count;
		public static Touch GetTouch(int index) => s_touches[index];
		public static string[] GetJoystickNames() => Host.Controller ? new[] { "Gamepad" } : new string[0];

		public static void ResetInputAxes()
		{
			s_down.Clear();
			s_touches.Clear();
		}

		internal static void endFrame()
		{
			s_down.Clear();
			s_touches.Clear();
		}
	}
}
