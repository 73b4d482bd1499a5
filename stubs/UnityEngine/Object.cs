// Stand-in for Unity's object model (Object, GameObject, components, coroutines): only what the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		/// <summary>
		/// False for null or destroyed, as in Unity.
		/// </summary>
		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			return (a || b) ? ReferenceEquals(a, b) : true;
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			go.kept = true;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool kept;

		public GameObject(string name)
		{
			this.name = name;
			Host.objects.Add(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>
		/// Creates the component and calls its Awake at once; its Start waits for the next Start phase.
		/// </summary>
		internal Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			c.name = name;
			components.Add(c);
			Host.Send(c, "Awake");
			if (c is MonoBehaviour) {
				Host.starting.Add((MonoBehaviour)c);
			}
			return c;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
	}

	public class Behaviour : Component
	{
	}

	public class MonoBehaviour : Behaviour
	{
		internal List<Coroutine> routines = new List<Coroutine>();

		/// <summary>
		/// Runs the routine to its first yield at once.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.routine = routine;
			routines.Add(c);
			Step(c);
			return c;
		}

		internal void Step(Coroutine c)
		{
			bool more;
			try {
				more = c.routine.MoveNext();
			} catch (Exception e) {
				Debug.LogError(e);
				more = false;
			}
			if (!more) {
				routines.Remove(c);
				return;
			}
			WaitForSeconds wait = c.routine.Current as WaitForSeconds;
			c.frame = Host.frame;
			c.resumeAt = Host.time + (wait != null ? wait.seconds : 0);
		}
	}

	public class Coroutine
	{
		internal IEnumerator routine;
		internal int frame;
		internal float resumeAt;
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}
}
