// Stand-in for UnityEngine Mecanim (Animator, StateMachineBehaviour) and legacy Animation: parameters and states kept, no clips evaluated.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
	public enum AvatarTarget { Root }
	public enum HumanBodyBones
	{
		Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
		LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand
	}

	public struct MatchTargetWeightMask
	{
		public Vector3 positionXYZWeight;
		public float rotationWeight;
		public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight)
		{
			this.positionXYZWeight = positionXYZWeight;
			this.rotationWeight = rotationWeight;
		}
	}

	public struct AnimatorStateInfo
	{
		int _full, _short, _tag;
		float _time;
		internal AnimatorStateInfo(int full, int shortName, float time)
		{
			_full = full; _short = shortName; _tag = 0; _time = time;
		}
		public int fullPathHash { get { return _full; } }
		public int shortNameHash { get { return _short; } }
		public float normalizedTime { get { return _time; } }
		/// <summary>
		/// _tag is always 0 in this stub, so IsTag is always false; Unity compares the tag against
		/// the one set on the state in the controller.
		/// </summary>
		public bool IsTag(string tag) { return _tag != 0 && Animator.StringToHash(tag) == _tag; }
	}

	public struct AnimatorTransitionInfo
	{
		public int userNameHash { get { return 0; } }
		public float normalizedTime { get { return 0f; } }
	}

	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
		public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
	}

	public class Animator : Behaviour
	{
		// Every state is taken to last this long (no clips exist).
		const float StateLength = 1f;

		class State { public int full, shortName; public float time; }

		// Kept in one object tagged with this animator's id, so a clone (Instantiate) starts fresh like a new Unity instance.
		class Data
		{
			public int owner;
			public Dictionary<int, float> floats = new Dictionary<int, float>();
			public Dictionary<int, int> ints = new Dictionary<int, int>();
			public Dictionary<int, bool> bools = new Dictionary<int, bool>();
			public Dictionary<int, float> layerWeights = new Dictionary<int, float>();
			public Dictionary<int, State> states = new Dictionary<int, State>();
			public Dictionary<int, Vector3> ikPositions = new Dictionary<int, Vector3>();
			public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
			public float lastTime = -1f;
		}

		Data _data;
		float _speed = 1f;

		public bool applyRootMotion;

		Data D { get { if (_data == null || _data.owner != GetInstanceID()) _data = new Data { owner = GetInstanceID(), lastTime = Time.time }; return _data; } }

		public bool isMatchingTarget { get { return false; } }
		public float speed { get { return _speed; } set { Advance(); _speed = value; } }
		/// <summary>
		/// Always zero in this stub and no root motion is applied; Unity gives the avatar's
		/// position change for the last evaluated frame.
		/// </summary>
		public Vector3 deltaPosition { get { return Vector3.zero; } }
		public Vector3 rootPosition { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rootRotation { get { return transform.rotation; } set { transform.rotation = value; } }

		internal static uint Hash(string name)
		{
			byte[] b = Encoding.UTF8.GetBytes(name ?? "");
			return Crc.Update(0xFFFFFFFF, b, 0, b.Length) ^ 0xFFFFFFFF;
		}
		public static int StringToHash(string name) { return (int)Hash(name); }

		public void SetFloat(int id, float value) { D.floats[id] = value; }
		public void SetFloat(int id, float value, float dampTime, float deltaTime)
		{
			float current = GetFloat(id);
			D.floats[id] = dampTime <= 0f ? value : current + (value - current) * Mathf.Clamp01(deltaTime / dampTime);
		}
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { float v; return D.floats.TryGetValue(id, out v) ? v : 0f; }
		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public void SetInteger(int id, int value) { D.ints[id] = value; }
		public int GetInteger(int id) { int v; return D.ints.TryGetValue(id, out v) ? v : 0; }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { D.bools[id] = value; }
		public bool GetBool(int id) { bool v; return D.bools.TryGetValue(id, out v) && v; }
		// Triggers stay set until reset: no transitions exist to consume them.
		public void SetTrigger(string name) { SetBool(name, true); }
		public void SetTrigger(int id) { SetBool(id, true); }
		public void ResetTrigger(int id) { SetBool(id, false); }

		public void SetLayerWeight(int layer, float weight) { D.layerWeights[layer] = weight; }

		void Advance()
		{
			float now = Time.time, dt = now - D.lastTime;
			D.lastTime = now;
			if (dt > 0f) foreach (State s in D.states.Values) s.time += dt * _speed / StateLength;
		}

		public void Update(float deltaTime)
		{
			Advance();
			foreach (State s in D.states.Values) s.time += deltaTime * _speed / StateLength;
		}

		AnimatorStateInfo Info(State s) { return s == null ? new AnimatorStateInfo() : new AnimatorStateInfo(s.full, s.shortName, s.time); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Advance();
			State s;
			return Info(D.states.TryGetValue(layerIndex, out s) ? s : null);
		}
		/// <summary>
		/// No transitions exist in this stub, so the next state is always empty and IsInTransition
		/// is always false; Unity reports the target state while a transition runs.
		/// </summary>
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return new AnimatorTransitionInfo(); }
		public bool IsInTransition(int layerIndex) { return false; }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			string shortName = stateName.Substring(stateName.LastIndexOf('.') + 1);
			string full = stateName.Contains(".") ? stateName : "Base Layer." + stateName;
			SetState(layer, StringToHash(full), StringToHash(shortName), normalizedTime);
		}
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { SetState(layer, stateNameHash, stateNameHash, normalizedTime); }

		// A hash played again keeps its identity (full or short); a new state calls OnStateExit/OnStateEnter on the kept behaviours.
		void SetState(int layer, int full, int shortName, float normalizedTime)
		{
			Advance();
			if (layer < 0) layer = 0;
			State old;
			D.states.TryGetValue(layer, out old);
			bool same = old != null && (full == old.full || full == old.shortName);
			if (same)
			{
				if (!float.IsNegativeInfinity(normalizedTime)) old.time = normalizedTime;
				return;
			}
			State now = new State { full = full, shortName = shortName, time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime };
			D.states[layer] = now;
			StateMachineBehaviour[] list = D.behaviours.ToArray();
			if (old != null) foreach (StateMachineBehaviour b in list) b.OnStateExit(this, Info(old), layer);
			foreach (StateMachineBehaviour b in list) b.OnStateEnter(this, Info(now), layer);
		}

		// A copy of the controller's behaviour of that type that the host gave, else a blank placeholder.
		static StateMachineBehaviour New(Type t)
		{
			return EngineHost.Behaviours.TryGetValue(t, out StateMachineBehaviour b) ? (StateMachineBehaviour)Instantiate(b) : (StateMachineBehaviour)ScriptableObject.CreateInstance(t);
		}

		// A concrete behaviour type asked for is created once and kept.
		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			foreach (StateMachineBehaviour b in D.behaviours) if (b is T) return (T)b;
			// Unity returns null when the controller carries no behaviour of the type; this stub
			// makes a concrete one and adds it instead.
			if (typeof(T).IsAbstract || typeof(T).ContainsGenericParameters) return null;
			T created = (T)New(typeof(T));
			D.behaviours.Add(created);
			return created;
		}

		// An abstract type asked for stands for every concrete behaviour deriving from it: all are created at once, as a
		// controller's states carried them from the start.
		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			if (typeof(T).IsAbstract)
				foreach (Type t in typeof(T).Assembly.GetTypes())
					if (!t.IsAbstract && typeof(T).IsAssignableFrom(t) && !D.behaviours.Exists(b => b.GetType() == t)) D.behaviours.Add(New(t) as T);
			List<T> found = new List<T>();
			foreach (StateMachineBehaviour b in D.behaviours) if (b is T) found.Add((T)b);
			if (found.Count == 0 && !typeof(T).IsAbstract) found.Add(GetBehaviour<T>());
			return found.ToArray();
		}

		/// <summary>
		/// Target matching does nothing in this stub and isMatchingTarget stays false; Unity moves
		/// the body part toward the match position over the given normalized time span.
		/// </summary>
		public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime) { }
		public void InterruptMatchTarget(bool completeMatch = true) { }
		public void ApplyBuiltinRootMotion() { }

		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { D.ikPositions[(int)goal] = goalPosition; }
		public Vector3 GetIKPosition(AvatarIKGoal goal) { Vector3 p; return D.ikPositions.TryGetValue((int)goal, out p) ? p : transform.position; }
		/// <summary>
		/// IK and look-at weights are ignored in this stub, so nothing pulls bones toward the
		/// goals, unlike Unity's IK pass.
		/// </summary>
		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
		public void SetLookAtPosition(Vector3 position) { }
		public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f) { }
		public void SetBoneLocalRotation(HumanBodyBones humanBoneId, Quaternion rotation)
		{
			Transform bone = GetBoneTransform(humanBoneId);
			if (bone != null) bone.localRotation = rotation;
		}

		// The child whose name ends with the bone's name (e.g. "Rig_Head" for Head), else null.
		public Transform GetBoneTransform(HumanBodyBones humanBoneId)
		{
			string bone = humanBoneId.ToString();
			foreach (Transform t in GetComponentsInChildren<Transform>(true))
				if (t != transform && t.name.EndsWith(bone, StringComparison.OrdinalIgnoreCase)) return t;
			return null;
		}
	}

	public class AnimationClip : Object
	{
		public float length;
		public AnimationEvent[] events = new AnimationEvent[0];
	}

	// An event of a clip: the Animation playing it calls functionName on its GameObject at that time.
	[Serializable]
	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		AnimationClip _playing;
		float _start;

		// Playing lasts the clip's length (a blank clip finishes at once).
		public bool isPlaying { get { return _playing != null && Time.time - _start < _playing.length; } }
		public bool Play() { if (clip == null) return false; _playing = clip; _start = Time.time; _fired = 0; return true; }
		public void Stop() { _playing = null; }
		int _fired;

		// Fires the playing clip's events whose time has come, in order.
		void Update()
		{
			if (_playing == null) return;
			AnimationEvent[] events = _playing.events;
			while (_playing != null && _fired < events.Length && events[_fired].time <= Time.time - _start)
				gameObject.SendMessage(events[_fired++].functionName, SendMessageOptions.DontRequireReceiver);
		}
	}
}
