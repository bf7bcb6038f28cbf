// Stand-in for UnityEngine.MonoBehaviour (coroutines, Invoke), ScriptableObject and the yield instructions.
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
		public void StopAllCoroutines() { foreach (Coroutine c in EngineHost.s_Co) if (c._owner == (object)this) c._done = true; }

		public void Invoke(string methodName, float time) { EngineHost.s_Inv.Add(new EngineHost.Invocation { owner = this, name = methodName, at = Time.time + time, rate = -1f }); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.s_Inv.Add(new EngineHost.Invocation { owner = this, name = methodName, at = Time.time + time, rate = repeatRate }); }
		public void CancelInvoke() { EngineHost.s_Inv.RemoveAll(i => i.owner == (object)this); }
		public void CancelInvoke(string methodName) { EngineHost.s_Inv.RemoveAll(i => i.owner == (object)this && i.name == methodName); }
		public bool IsInvoking() { return EngineHost.s_Inv.Exists(i => i.owner == (object)this); }
		public bool IsInvoking(string methodName) { return EngineHost.s_Inv.Exists(i => i.owner == (object)this && i.name == methodName); }

		public static void print(object message) { Debug.Log(message); }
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
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float _until;
		public WaitForSecondsRealtime(float time) { _until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < _until; } }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> _predicate;
		public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
		public override bool keepWaiting { get { return !_predicate(); } }
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> _predicate;
		public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
		public override bool keepWaiting { get { return _predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool _done;
		internal float _progress;
		public bool isDone { get { return _done; } }
		public float progress { get { return _done ? 1f : _progress; } }
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;
	}
}
