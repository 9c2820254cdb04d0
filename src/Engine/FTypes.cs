/*
 * Holds the small value types and enums shared by the engines, a log wrapper, the base for entity
 * logic, and FTweens. FTweens keeps a list of tweens; each update advances them by the frame time
 * and passes the eased values to a callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// A rectangle of a sprite sheet.
public struct FFrame
{
	public float x, y, width, height;
	public bool flipX, flipY;

	public FFrame(float x, float y, float width, float height)
	{
		this.x = x;
		this.y = y;
		this.width = width;
		this.height = height;
		// Frames made by this constructor are never flipped.
		flipX = flipY = false;
	}
}

// Margins cut from a font sheet.
public struct FCrop
{
	public int left, top, right, bottom;

	public FCrop(int left, int top, int right, int bottom)
	{
		this.left = left;
		this.top = top;
		this.right = right;
		this.bottom = bottom;
	}
}

public enum FAlign { LEFT, CENTER, RIGHT, TOP, BOTTOM }
public enum EntityType { UiElement }
public enum TweenProperty { position, scale, local_rot }
public enum TweenStyle { linear, in_quad, out_quad, out_bounce, out_elastic, ease_out_back, ease_in_out_back }

public static class FDebug
{
	public static void Log(string msg)
	{
		Debug.Log(msg);
	}
}

// Logic of an entity: its update() runs in FEntityEngine.update().
public class UiEntityBase
{
	public FEntityEngine m_entityEngine;
	/// <summary>
	/// Stays -1 until FEntityEngine.initEntityLogic sets it.
	/// </summary>
	public int m_entityId = -1;

	public virtual void update() {}
}

// Tweens of one engine: each takes a property of item id from -> to over seconds, after a delay.
public class FTweens
{
	class Tween
	{
		public int id;
		public TweenProperty prop;
		public TweenStyle style;
		public Vector3 from, to;
		public float seconds, time;
	}

	List<Tween> m_tweens = new List<Tween>();

	public void add(int id, TweenProperty prop, TweenStyle style, Vector3 from, Vector3 to, float seconds, float delay)
	{
		// One tween per item and property: a new one replaces the old.
		m_tweens.RemoveAll(t => t.id == id && t.prop == prop);
		// Time starts at minus the delay, so nothing is applied until the delay has passed.
		m_tweens.Add(new Tween { id = id, prop = prop, style = style, from = from, to = to, seconds = seconds, time = -delay });
	}

	public void remove(int id)
	{
		m_tweens.RemoveAll(t => t.id == id);
	}

	// Advances by Time.deltaTime; apply(id, property, value) for each started tween
	public void update(Action<int, TweenProperty, Vector3> apply)
	{
		// Iterates over a copy because finished tweens are removed inside the loop.
		foreach (Tween t in m_tweens.ToArray())
		{
			t.time += Time.deltaTime;
			if (t.time < 0f)
				continue;
			// Near the end, or with zero seconds, k is 1 and the tween is dropped after its exact
			// end value is applied. Example: seconds 0.5 and time 0.25 give k 0.5.
			float k = t.time + 0.0001f >= t.seconds ? 1f : t.time / t.seconds;
			if (k >= 1f)
				m_tweens.Remove(t);
			apply(t.id, t.prop, t.from + (t.to - t.from) * ease(t.style, k));
		}
	}

	static float ease(TweenStyle style, float t)
	{
		// b and c are the constants of the back styles; linear and any unlisted style return t
		// unchanged.
		const float b = 1.70158f, c = b * 1.525f;
		float u = t - 1f, d = 2f * t;
		switch (style)
		{
			case TweenStyle.in_quad: return t * t;
			case TweenStyle.out_quad: return t * (2f - t);
			case TweenStyle.out_elastic:
				return t <= 0f || t >= 1f ? t : (float)Math.Pow(2, -10 * t) * Mathf.Sin((t * 10f - 0.75f) * 2f * Mathf.PI / 3f) + 1f;
			case TweenStyle.ease_out_back: return 1f + (b + 1f) * u * u * u + b * u * u;
			case TweenStyle.ease_in_out_back:
				return t < 0.5f ? d * d * ((c + 1f) * d - c) / 2f : ((d - 2f) * (d - 2f) * ((c + 1f) * (d - 2f) + c) + 2f) / 2f;
			case TweenStyle.out_bounce:
				if (t < 1f / 2.75f)
					return 7.5625f * t * t;
				if (t < 2f / 2.75f)
					return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
				if (t < 2.5f / 2.75f)
					return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
				// At t = 1 this gives 7.5625 * (1 - 2.625 / 2.75)^2 + 0.984375 = 1, so the tween
				// ends exactly on its target.
				return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
		}
		return t;
	}
}
