// Part of the Unity engine stand-in: scripts (MonoBehaviour), the engine's messages called by name
// through reflection (private methods too), Invoke timers and coroutines stepped once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started, live;
		[NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		[NonSerialized] internal readonly List<Invocation> invokes = new List<Invocation>();

		/// <summary>Brings the messages in line with the object's state: Awake once the object is
		/// active, then OnEnable/OnDisable as "active and enabled" changes. Deactivation stops the
		/// coroutines.</summary>
		internal void Sync()
		{
			if (destroyed || go == null || go.asset) return;
			if (!go.activeInHierarchy)
			{
				if (live) { live = false; Messages.Call(this, "OnDisable"); }
				StopAllCoroutines();
				return;
			}
			if (!awoken)
			{
				awoken = true;
				Messages.Call(this, "Awake");
				if (destroyed || !go.activeInHierarchy) return;
			}
			if (enabled != live)
			{
				live = enabled;
				Messages.Call(this, live ? "OnEnable" : "OnDisable");
			}
		}

		/// <summary>Runs the routine up to its first yield now, then once a frame.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (go == null || go.asset || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			coroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine == null) return;
			routine.done = true;
			coroutines.Remove(routine);
		}

		public void StopCoroutine(IEnumerator routine) => StopCoroutine(coroutines.Find(c => c.Runs(routine)));

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in coroutines) co.done = true;
			coroutines.Clear();
		}

		public void Invoke(string methodName, float time) => invokes.Add(new Invocation(methodName, Time.time + time, -1f));
		public void InvokeRepeating(string methodName, float time, float repeatRate) => invokes.Add(new Invocation(methodName, Time.time + time, repeatRate));
		public void CancelInvoke() => invokes.Clear();
		public void CancelInvoke(string methodName) => invokes.RemoveAll(i => i.method == methodName);

		internal void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (destroyed) return;
				if (Time.time < i.time || !invokes.Contains(i)) continue;
				if (i.rate > 0f) i.time += i.rate;
				else invokes.Remove(i);
				Messages.Call(this, i.method);
			}
		}

		internal void StepCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && co.Ready()) co.Step();
		}
	}

	sealed class Invocation
	{
		internal readonly string method;
		internal float time;
		internal readonly float rate;
		internal Invocation(string method, float time, float rate) { this.method = method; this.time = time; this.rate = rate; }
	}

	/// <summary>Finds and calls the engine's messages by name, as the engine does.</summary>
	static class Messages
	{
		static readonly Dictionary<(Type, string, bool), MethodInfo> found = new Dictionary<(Type, string, bool), MethodInfo>();

		/// <summary>The first method of that name (no more than one parameter) declared on the
		/// script's classes, the derived first; one taking the argument is preferred when there is one.</summary>
		static MethodInfo Find(Type type, string name, bool withArg)
		{
			lock (found)
			{
				if (found.TryGetValue((type, name, withArg), out MethodInfo m)) return m;
				for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly && m == null; t = t.BaseType)
					foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						int count = candidate.GetParameters().Length;
						if (candidate.Name != name || count > 1 || candidate.IsGenericMethodDefinition) continue;
						if (m == null || count == (withArg ? 1 : 0)) m = candidate;
					}
				return found[(type, name, withArg)] = m;
			}
		}

		/// <summary>Calls the message if the object has it; what it throws is logged, as the engine
		/// does. A message written as a coroutine is started as one.</summary>
		internal static bool Call(Object target, string name, object arg = null)
		{
			MethodInfo m = Find(target.GetType(), name, arg != null);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (result is IEnumerator routine && target is MonoBehaviour b) b.StartCoroutine(routine);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return true;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress => isDone ? 1f : 0f;
	}

	/// <summary>A running coroutine: a stack of routines (a yielded IEnumerator runs nested).
	/// A yield resumes on a later frame: null or any other value on the next, WaitForSeconds after
	/// that much game time, WWW and AsyncOperation when done, a Coroutine when it has finished.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		object wait;
		float until;
		int frame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal bool Runs(IEnumerator routine) => stack.Contains(routine);

		internal bool Ready()
		{
			if (Time.frameCount <= frame) return false;
			switch (wait)
			{
				case Coroutine c: return c.done;
				case WaitForSeconds _: return Time.time >= until;
				case WWW w: return w.isDone;
				case AsyncOperation a: return a.isDone;
				default: return true;
			}
		}

		internal void Step()
		{
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
					stack.Clear();
				}
				if (!more)
				{
					if (stack.Count > 0) stack.Pop();
					if (stack.Count > 0) continue;
					done = true;
					owner.coroutines.Remove(this);
					return;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				wait = y;
				frame = Time.frameCount;
				if (y is WaitForSeconds s) until = Time.time + s.seconds;
				return;
			}
		}
	}
}
