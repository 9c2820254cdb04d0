// Stand-in for the Unity engine, so the game's code runs without it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	// The frame loop and the device (stand-in only): what the engine does between the game's calls.
	public static class Host
	{
		public static bool Internet, Controller, Running;
		public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string DeviceRoot;
		public static List<string> Log = new();

		internal static List<GameObject> s_objects = new();
		internal static List<MonoBehaviour> s_behaviours = new();
		internal static List<Coroutine> s_coroutines = new();
		internal static List<(MonoBehaviour owner, string method, float due)> s_timers = new();
		internal static Dictionary<string, Object> s_assets = new();
		static Dictionary<(Type, string), MethodInfo> s_methods = new();
		static Dictionary<string, Type> s_types = new();

		static Host()
		{
			Reset();
			AppDomain.CurrentDomain.ProcessExit += (s, e) => drop(DeviceRoot);
		}

		// ---- device
		public static void Reset()
		{
			foreach (GameObject g in s_objects.ToArray()) Object.Destroy(g);
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_timers.Clear();
			s_assets.Clear();
			PlayerPrefs.DeleteAll();
			Input.ResetInputAxes();
			// Seeded with 1 on every reset, so random sequences repeat between runs; Unity does
			// not seed its generator the same way on each launch.
			Random.s_rng = new(1);
			SetScreen(1280, 720);
			Internet = true;
			Controller = false;
			SystemInfo.deviceModel = "Phone";
			Running = true;
			Time.frameCount = 0;
			Log.Clear();
			string old = DeviceRoot;
			DeviceRoot = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(DeviceRoot, "sdcard"));
			Directory.SetCurrentDirectory(DeviceRoot);
			if (old != null) drop(old);
		}

		static void drop(string dir)
		{
			try { Directory.Delete(dir, true); } catch (Exception) {}
		}

		public static void SetScreen(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		// ---- input
		public static void Tap(float x, float y)
		{
			foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended })
			{
				Input.s_touches.Add(new Touch { position = new Vector2(x, y), phase = phase });
				Step();
			}
		}

		public static void Key(KeyCode key)
		{
			Input.s_down.Add(key);
			Step();
		}

		// ---- frames
		public static void Step(int frames = 1)
		{
			for (; frames > 0 && Running; frames--) frame();
			if (!Running) Input.ResetInputAxes();
		}

		static void frame()
		{
			Time.frameCount++;
			s_behaviours.RemoveAll(b => !b);
			MonoBehaviour[] all = s_behaviours.ToArray();
			// Awake is called here, at the start of the first frame after a behaviour is
			// registered and in the same pass as Start; Unity calls Awake as soon as the component
			// is added.
			foreach (MonoBehaviour b in all) if (live(b) && !b.m_awoken) { b.m_awoken = true; call(b, "Awake"); }
			foreach (MonoBehaviour b in all) if (live(b) && b.enabled && !b.m_started) { b.m_started = true; call(b, "Start"); }
			foreach (MonoBehaviour b in all) if (live(b) && b.enabled && b.m_started) call(b, "Update");
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_done || c.m_frame == Time.frameCount) continue;
				if (!live(c.m_owner)) c.m_done = true;
				else advance(c);
			}
			s_coroutines.RemoveAll(c => c.m_done);
			foreach (var t in s_timers.ToArray())
			{
				if (t.owner && Time.time < t.due - 1e-4f) continue;
				s_timers.Remove(t);
				if (t.owner) call(t.owner, t.method);
			}
			// OnGUI is called once per frame, after timers; Unity can call it several times per
			// frame, once per GUI event.
			foreach (MonoBehaviour b in all) if (live(b) && b.enabled && b.m_started) call(b, "OnGUI");
			Input.endFrame();
		}

		static bool live(MonoBehaviour b) => b && b.gameObject.activeSelf;

		// ---- coroutines: run up to the next yield (the game's only yield null: the next frame)
		internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			Coroutine c = new() { m_owner = owner, m_name = name, m_routine = routine, m_frame = Time.frameCount };
			s_coroutines.Add(c);
			advance(c);
			return c;
		}

		static void advance(Coroutine c)
		{
			if (!c.m_routine.MoveNext()) c.m_done = true; // one that threw ends too
		}

		// ---- reflection: calls a parameterless method of any visibility; an IEnumerator result runs as a coroutine.
		internal static bool call(Component target, string method)
		{
			MethodInfo m = find(target.GetType(), method);
			if (m == null) return false;
			if (m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null) is IEnumerator e && target is MonoBehaviour b)
				startCoroutine(b, e, method);
			return true;
		}

		internal static MethodInfo find(Type type, string method)
		{
			if (s_methods.TryGetValue((type, method), out MethodInfo m)) return m;
			const BindingFlags ANY = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
			for (Type t = type; m == null && t != null; t = t.BaseType) m = t.GetMethod(method, ANY, null, Type.EmptyTypes, null);
			return s_methods[(type, method)] = m;
		}

		// A component class by its simple name, in any loaded assembly.
		internal static Type componentType(string name)
		{
			if (s_types.TryGetValue(name, out Type found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
					if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t)) return s_types[name] = t;
			}
			return null;
		}

		internal static void write(object message)
		{
			string line = message?.ToString() ?? "Null";
			Console.Out.WriteLine(line);
			Log.Add(line);
		}
	}
}
