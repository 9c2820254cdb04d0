using System.Collections.Generic;
using UnityEngine;

// A touch of this frame, in UI coordinates (origin at the screen centre, y up).
public struct FTouch
{
	public Vector2 position;
	public TouchPhase phase;
}

// This frame's touches, read from Input once a frame by update().
public static class FTouchManager
{
	static List<FTouch> s_touches = new List<FTouch>();

	public static int touchCount
	{
		get { return s_touches.Count; }
	}

	public static void update()
	{
		s_touches.Clear();
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch t = Input.GetTouch(i);
			s_touches.Add(new FTouch { position = new Vector2(t.position.x - Screen.width / 2f, t.position.y - Screen.height / 2f), phase = t.phase });
		}
	}

	public static FTouch getTouch(int id)
	{
		return id >= 0 && id < s_touches.Count ? s_touches[id] : default(FTouch);
	}

	public static int getFirstTouchId(TouchPhase phase)
	{
		return s_touches.FindIndex(t => t.phase == phase);
	}

	// Forgets the current touches for the rest of this frame
	public static void flushTouches()
	{
		s_touches.Clear();
	}
}
