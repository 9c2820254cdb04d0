// Stand-in for the Unity engine, so the game's code runs without it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's object model with plain lists that Host walks; unlike Unity, == here is
	/// reference equality, so a destroyed object is not == null and only the bool conversion sees
	/// it as dead.
	/// </summary>
	public class Object
	{
		internal bool m_dead;
		public virtual string name { get; set; }

		// GameObject: a live copy in the scene with new instances of its components
		public static Object Instantiate(Object o)
		{
			if (o is Component c) return ((GameObject)Instantiate(c.gameObject)).getComponent(c.GetType());
			GameObject s = (GameObject)o ?? throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject g = new(s.name + "(Clone)");
			Transform from = s.transform, to = g.transform;
			to.position = from.position;
			to.rotation = from.rotation;
			to.localScale = from.localScale;
			foreach (Component x in s.m_comps) if (!(x is Transform)) g.addComponent(x.GetType());
			g.SetActive(!s.m_scene || s.activeSelf);
			return g;
		}

		/// <summary>
		/// Takes effect at once, unlike Unity, which destroys at the end of the frame.
		/// </summary>
		public static void Destroy(Object o)
		{
			if (o == null) return;
			o.m_dead = true;
			if (o is GameObject g)
			{
				foreach (Component c in g.m_comps) c.m_dead = true;
				Host.s_objects.Remove(g);
			}
			else if (o is Component c) c.gameObject?.m_comps.Remove(c);
		}

		public static void DontDestroyOnLoad(Object o) {} // the stand-in never unloads a scene

		public static Object FindObjectOfType(Type t)
		{
			foreach (GameObject g in Host.s_objects)
				if (g.activeSelf) foreach (Component c in g.m_comps) if (t.IsInstanceOfType(c)) return c;
			return null;
		}

		public static implicit operator bool(Object o) => o != null && !o.m_dead;
	}

	public class GameObject : Object
	{
		internal List<Component> m_comps = new();
		internal bool m_scene; // false for prefab templates
		public Transform transform { get; }
		public bool activeSelf { get; private set; }
		public Light light => GetComponent<Light>();

		public GameObject(string name) : this(name, true) {}
		internal GameObject(string name, bool scene)
		{
			this.name = name;
			m_scene = scene;
			activeSelf = scene;
			transform = (Transform)addComponent(typeof(Transform));
			if (scene) Host.s_objects.Add(this);
		}

		public Component AddComponent(string typeName)
		{
			Type t = Host.componentType(typeName);
			if (t == null) Debug.LogError("AddComponent: no class " + typeName);
			return t == null ? null : addComponent(t);
		}

		public T AddComponent<T>() where T : Component => (T)addComponent(typeof(T));

		internal Component addComponent(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t, true);
			c.gameObject = this;
			m_comps.Add(c);
			if (m_scene && c is MonoBehaviour b) Host.s_behaviours.Add(b);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_comps) if (c is T t) return t;
			return default;
		}

		internal Component getComponent(Type t) => m_comps.Find(t.IsInstanceOfType);

		public void SendMessage(string methodName)
		{
			bool found = false;
			foreach (Component c in m_comps.ToArray()) found |= Host.call(c, methodName);
			if (!found) Debug.LogError("SendMessage: no receiver for " + methodName);
		}

		/// <summary>
		/// Only sets the flag; Unity would also call OnEnable or OnDisable.
		/// </summary>
		public void SetActive(bool value) => activeSelf = value;
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		/// <summary>
		/// Adds a MeshRenderer when none is found; Unity's renderer property gives null instead.
		/// </summary>
		public Renderer renderer => gameObject.GetComponent<Renderer>() ?? gameObject.AddComponent<MeshRenderer>();
		public override string name { get => gameObject.name; set => gameObject.name = value; }
	}

	public class Behaviour : Component { public bool enabled = true; }

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started;

		public Coroutine StartCoroutine(string methodName)
		{
			IEnumerator e = Host.find(GetType(), methodName)?.Invoke(this, null) as IEnumerator;
			if (e == null) Debug.LogError("StartCoroutine: no coroutine " + methodName);
			return Host.startCoroutine(this, e, methodName);
		}

		public Coroutine StartCoroutine(IEnumerator routine) => Host.startCoroutine(this, routine, null);

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Host.s_coroutines) if (c.m_owner == this && c.m_name == methodName) c.m_done = true;
		}

		public void Invoke(string methodName, float time)
		{
			if (Host.find(GetType(), methodName) == null) Debug.LogError("Invoke: no method " + methodName);
			else Host.s_timers.Add((this, methodName, Time.time + time));
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
	}

	public enum LightType { Spot, Directional, Point }

	public class Light : Behaviour
	{
		public float range = 10f, intensity = 1f;
		public LightType type = LightType.Point;
		public Color color = Color.white;
	}

	public abstract class Renderer : Component
	{
		Material m_material;
		public Material material { get => m_material ??= new Material(); set => m_material = value; }
	}

	public class MeshRenderer : Renderer {}

	public class Material : Object
	{
		public Material() {}
		public Texture mainTexture;
		public Vector2 mainTextureScale = Vector2.one;
		public Color color = Color.white;
	}

	/// <summary>
	/// Any name gives a new shader, while Unity returns null for a shader it cannot find.
	/// </summary>
	public class Shader : Object { public static Shader Find(string name) => new() { name = name }; }

	public class Texture : Object { public int width, height; }

	public class Texture2D : Texture { public Texture2D(int width, int height) { this.width = width; this.height = height; } }

	public class Camera : Behaviour { public float farClipPlane = 1000f; }

	public class TextAsset : Object { public string text { get; internal set; } }

	public class AudioClip : Object {}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute {}

	public class YieldInstruction {}

	// A running coroutine
	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal string m_name;
		internal IEnumerator m_routine;
		internal int m_frame;
		internal bool m_done;
	}
}
