// Stand-in for Unity's player loop (EngineHost: the host's only entry), Time and UnityEngine.SceneManagement.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static int s_Suspend;
		internal static readonly List<Component> s_Live = new List<Component>();
		internal static readonly List<Coroutine> s_Co = new List<Coroutine>();
		internal static readonly List<KeyValuePair<Object, float>> s_Destroy = new List<KeyValuePair<Object, float>>();

		const int KNext = 0, KSeconds = 1, KCustom = 2, KAsync = 3, KEnd = 4, KFixed = 5, KChild = 6;

		// Scene names that Application.CanStreamedLevelBeLoaded accepts.
		public static List<string> ScenesInBuild { get; set; } = new List<string>();
		// Set by Application.Quit.
		public static bool QuitRequested { get; internal set; }

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }

		// A key pressed (down and held) during the next frame, as a device would report it.
		public static void PressKey(KeyCode key) { Input.s_Down.Add(key); }

		// The animator controllers' behaviours as their assets held them, by type (set by the host): each animator gets its own copy.
		public static readonly Dictionary<Type, StateMachineBehaviour> Behaviours = new Dictionary<Type, StateMachineBehaviour>();

		// The pointer (a finger, or the mouse's button 0) pressed at a screen point during the next frame, then held until released;
		// moved while held; released (up) during the next frame.
		public static void PressPointer(Vector2 position) { Input.s_Pointer = position; Input.s_PointerDown = Input.s_PointerHeld = true; }
		public static void MovePointer(Vector2 position) { Input.s_Pointer = position; }
		public static void ReleasePointer() { Input.s_PointerHeld = false; Input.s_PointerUp = true; }

		// One frame of 1/30 s: scene loads, Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame, Destroy.
		public static void RunFrame()
		{
			Time.Advance();
			SceneManager.ProcessPending();
			CallStarts();
			Time.s_FixedAccum += Time.deltaTime;
			while (Time.s_FixedAccum >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
			{
				Time.s_FixedAccum -= Time.fixedDeltaTime;
				Time.s_InFixed = true;
				Dispatch("FixedUpdate");
				Resume(KFixed);
				Time.s_InFixed = false;
			}
			Dispatch("Update");
			Resume(KNext);
			Dispatch("LateUpdate");
			Resume(KEnd);
			var due = s_Destroy.FindAll(d => d.Value <= Time.time);
			s_Destroy.RemoveAll(d => d.Value <= Time.time);
			foreach (var d in due) if (d.Key) d.Key.DestroyNow();
			s_Live.RemoveAll(c => c._destroyed);
			s_Co.RemoveAll(c => c._done);
			GameObject.s_All.RemoveAll(g => g._destroyed);
			Input.EndFrame();
		}

		// Destroys everything (scene objects and Resources assets) and resets time, scenes and caches (for tests).
		public static void Reset()
		{
			foreach (GameObject go in GameObject.s_All.ToArray()) if (!go._destroyed && (object)go._transform._parent == null) go.DestroyNow();
			GameObject.s_All.Clear();
			s_Live.Clear();
			s_Co.Clear();
			s_Destroy.Clear();
			s_Suspend = 0;
			QuitRequested = false;
			Time.Reset();
			SceneManager.Reset();
			Resources.s_Cache.Clear();
			PlayerPrefs.s_Data = null;
			Input.Reset();
		}

		public static void SendApplicationQuit() { Broadcast("OnApplicationQuit", null); }

		static void Broadcast(string name, object arg)
		{
			foreach (Component c in s_Live.ToArray()) if (c._enabledState && !c._destroyed) Messages.Send(c, name, arg, 1);
		}

		static void CallStarts()
		{
			for (bool any = true; any;)
			{
				any = false;
				foreach (Component c in s_Live.ToArray())
					if (c._enabledState && !c._started && !c._destroyed) { c._started = true; any = true; Messages.Send(c, "Start", null, 0); }
			}
		}

		static void Dispatch(string name)
		{
			foreach (Component c in s_Live.ToArray()) if (c._enabledState && c._started && !c._destroyed) Messages.Send(c, name, null, 0);
		}

		internal static void StopAll(Component c)
		{
			foreach (Coroutine co in s_Co) if (co._owner == (object)c) co._done = true;
		}

		internal static Coroutine StartCo(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner._go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { _owner = owner, _routine = routine, _name = name };
			s_Co.Add(co);
			Step(co);
			return co;
		}

		// Runs the coroutine to its next yield and records what it waits for.
		static void Step(Coroutine co)
		{
			while (!co._done)
			{
				bool more;
				try { more = co._routine.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); more = false; }
				if (co._done) return;
				if (!more) { Finish(co); return; }
				object y = co._routine.Current;
				co._wait = y;
				co._frame = Time.frameCount;
				var child = y as Coroutine;
				if ((object)child == null && y is IEnumerator e && !(y is CustomYieldInstruction)) child = StartCo(co._owner, e, null);
				if ((object)child != null)
				{
					if (child._done) continue;
					co._kind = KChild;
					(child._waiters ?? (child._waiters = new List<Coroutine>())).Add(co);
					return;
				}
				if (y is WaitForSeconds w) { co._kind = KSeconds; co._until = Time.time + w.m_Seconds; }
				else if (y is WaitForEndOfFrame) co._kind = KEnd;
				else if (y is WaitForFixedUpdate) co._kind = KFixed;
				else if (y is AsyncOperation) co._kind = KAsync;
				else if (y is CustomYieldInstruction) co._kind = KCustom;
				else co._kind = KNext;
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co._done = true;
			if (co._waiters != null) foreach (Coroutine w in co._waiters) if (!w._done && w._kind == KChild && w._owner) Step(w);
		}

		static void Resume(int phase)
		{
			foreach (Coroutine co in s_Co.ToArray())
			{
				if (co._done) continue;
				if (!co._owner) { co._done = true; continue; }
				bool later = Time.frameCount > co._frame, go;
				switch (co._kind)
				{
					case KNext: go = phase == KNext && later; break;
					case KSeconds: go = phase == KNext && later && Time.time >= co._until; break;
					case KCustom: go = phase == KNext && later && !((CustomYieldInstruction)co._wait).keepWaiting; break;
					case KAsync: go = phase == KNext && later && ((AsyncOperation)co._wait).isDone; break;
					default: go = co._kind == phase && co._kind != KChild; break;
				}
				if (go) Step(co);
			}
		}
	}

	public static class Time
	{
		/// <summary>
		/// Every frame lasts exactly this long in both scaled and unscaled time, whereas Unity
		/// measures how long each frame really took.
		/// </summary>
		internal const float Step = 1f / 30f;
		internal static float s_Delta, s_Unscaled, s_Time, s_UnscaledTime, s_FixedAccum;
		internal static bool s_InFixed;
		static float s_TimeScale = 1f;

		public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : s_Delta; } }
		public static float unscaledDeltaTime { get { return s_Unscaled; } }
		public static float time { get { return s_Time; } }
		public static float unscaledTime { get { return s_UnscaledTime; } }
		public static int frameCount { get; private set; }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;

		internal static void Advance()
		{
			frameCount++;
			s_Unscaled = Step;
			s_UnscaledTime += Step;
			s_Delta = Step * s_TimeScale;
			s_Time += s_Delta;
		}

		internal static void Reset()
		{
			frameCount = 0;
			s_Delta = s_Unscaled = s_Time = s_UnscaledTime = s_FixedAccum = 0f;
			s_TimeScale = 1f;
			s_InFixed = false;
			fixedDeltaTime = 0.02f;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0 }

	public struct Scene
	{
		internal string _name;
		public string name { get { return _name; } }
	}

	public static class SceneManager
	{
		sealed class Pending { public string name; public LoadSceneMode mode; public AsyncOperation op; public int frame; }
		static readonly List<Pending> s_Pending = new List<Pending>();
		static Scene s_Active = new Scene { _name = "" };

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() { return s_Active; }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode, null); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { var op = new AsyncOperation(); Queue(sceneName, mode, op); return op; }

		// Loads complete at the start of the next frame (an async one waits for allowSceneActivation).
		static void Queue(string name, LoadSceneMode mode, AsyncOperation op) { s_Pending.Add(new Pending { name = name, mode = mode, op = op, frame = Time.frameCount + 1 }); }

		internal static void ProcessPending()
		{
			foreach (Pending p in s_Pending.ToArray())
			{
				if (p.frame > Time.frameCount) continue;
				if (p.op != null && !p.op.allowSceneActivation) continue;
				s_Pending.Remove(p);
				Load(p.name, p.mode);
				if (p.op != null) p.op._done = true;
			}
		}

		static void Load(string name, LoadSceneMode mode)
		{
			// Any name loads, even one missing from ScenesInBuild, while Unity logs an error and
			// loads nothing for a scene not added to the build.
			if (mode == LoadSceneMode.Single)
				foreach (GameObject go in GameObject.s_All.ToArray())
					if (!go._destroyed && (object)go._transform._parent == null && !go._asset && !go._keep) go.DestroyNow();
			var scene = new Scene { _name = name };
			if (mode == LoadSceneMode.Single) s_Active = scene;
			if (sceneLoaded != null) sceneLoaded(scene, mode);
		}

		internal static void Reset()
		{
			s_Pending.Clear();
			s_Active = new Scene { _name = "" };
			sceneLoaded = null;
		}
	}
}
