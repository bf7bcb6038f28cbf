// Stand-in for UnityEngine.MonoBehaviour (coroutines), ScriptableObject and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCo(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.Find(GetType(), methodName, 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return EngineHost.StartCo(this, (IEnumerator)Messages.Call(this, m, value), methodName);
		}
		public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in EngineHost.s_Co) if (c._owner == (object)this && c._routine == routine) c._done = true; }
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine._owner == (object)this) routine._done = true; }
		public void StopCoroutine(string methodName) { foreach (Coroutine c in EngineHost.s_Co) if (c._owner == (object)this && c._name == methodName) c._done = true; }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var o = (ScriptableObject)Serial.Create(type);
			Messages.Send(o, "Awake", null, 0);
			Messages.Send(o, "OnEnable", null, 0);
			return o;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal IEnumerator _routine;
		internal string _name;
		internal bool _done;
		internal int _kind, _frame;
		internal float _until;
		internal object _wait;
		internal List<Coroutine> _waiters;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool _done;
		public bool isDone { get { return _done; } }
		public bool allowSceneActivation { get; set; } = true;
	}
}
