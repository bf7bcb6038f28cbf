// Replaces PoolManager (PathologicalGames): named SpawnPools that spawn, reuse and despawn prefab instances.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
	}

	public class PrefabPool
	{
		public Transform prefab;
		internal readonly List<Transform> spawned = new List<Transform>();
		internal readonly List<Transform> despawned = new List<Transform>();

		public PrefabPool(Transform prefab)
		{
			this.prefab = prefab;
		}
	}

	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";
		public readonly Dictionary<string, PrefabPool> prefabPools = new Dictionary<string, PrefabPool>();
		private readonly List<PrefabPool> _prefabPools = new List<PrefabPool>();
		private readonly List<Transform> _spawned = new List<Transform>();

		private void Awake()
		{
			// As the library: with no name set, the GameObject's name without "Pool" is used.
			if (poolName == "") poolName = gameObject.name.Replace("Pool", "").Replace("(Clone)", "");
			PoolManager.Pools[poolName] = this;
		}

		private void OnDestroy()
		{
			SpawnPool registered;
			if (PoolManager.Pools.TryGetValue(poolName, out registered) && registered == this) PoolManager.Pools.Remove(poolName);
		}

		public PrefabPool CreatePrefabPool(PrefabPool prefabPool)
		{
			_prefabPools.Add(prefabPool);
			prefabPools[prefabPool.prefab.name] = prefabPool;
			return prefabPool;
		}

		public Transform Spawn(string prefabName)
		{
			return Spawn(prefabName, Vector3.zero, Quaternion.identity, null);
		}

		public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot, Transform parent)
		{
			PrefabPool prefabPool;
			if (!prefabPools.TryGetValue(prefabName, out prefabPool))
			{
				Debug.LogError(string.Format("A Prefab with the name '{0}' not found in pool '{1}'", prefabName, poolName));
				return null;
			}
			return Spawn(prefabPool.prefab, pos, rot, parent);
		}

		public Transform Spawn(Transform prefab)
		{
			return Spawn(prefab, Vector3.zero, Quaternion.identity, null);
		}

		public Transform Spawn(Transform prefab, Transform parent)
		{
			return Spawn(prefab, Vector3.zero, Quaternion.identity, parent);
		}

		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
		{
			PrefabPool prefabPool = _prefabPools.Find(p => p.prefab == prefab) ?? CreatePrefabPool(new PrefabPool(prefab));
			Transform inst;
			if (prefabPool.despawned.Count > 0)
			{
				inst = prefabPool.despawned[0];
				prefabPool.despawned.RemoveAt(0);
			}
			else
			{
				inst = ((GameObject)Instantiate(prefab.gameObject)).transform;
			}
			inst.position = pos;
			inst.rotation = rot;
			inst.SetParent(parent != null ? parent : transform, true);
			prefabPool.spawned.Add(inst);
			_spawned.Add(inst);
			inst.gameObject.SetActive(true);
			inst.gameObject.BroadcastMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
			return inst;
		}

		// Despawns the particle instance once its duration and particle lifetime have passed.
		public ParticleSystem Spawn(ParticleSystem prefab, Vector3 pos, Quaternion rot)
		{
			Transform inst = Spawn(prefab.transform, pos, rot, null);
			ParticleSystem emitter = inst.GetComponent<ParticleSystem>();
			// This stub despawns the particle instance after a fixed time, the emitter's duration
			// plus its start lifetime; PoolManager instead waits until the emitter is no longer
			// alive, so long-lived or looping particles can be cut off earlier here.
			Despawn(inst, emitter.duration + emitter.startLifetime);
			return emitter;
		}

		public bool IsSpawned(Transform instance)
		{
			return _spawned.Contains(instance);
		}

		public void Despawn(Transform instance)
		{
			PrefabPool prefabPool = _prefabPools.Find(p => p.spawned.Contains(instance));
			if (prefabPool == null)
			{
				Debug.LogError(string.Format("SpawnPool {0}: {1} is not a spawned instance.", poolName, instance.name));
				return;
			}
			prefabPool.spawned.Remove(instance);
			_spawned.Remove(instance);
			prefabPool.despawned.Add(instance);
			instance.gameObject.BroadcastMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
			instance.gameObject.SetActive(false);
			instance.SetParent(transform, true);
		}

		public void Despawn(Transform instance, float seconds)
		{
			StartCoroutine(DespawnAfter(instance, seconds));
		}

		private IEnumerator DespawnAfter(Transform instance, float seconds)
		{
			// As the library: stops if the instance is despawned (deactivated) meanwhile.
			GameObject go = instance.gameObject;
			while (seconds > 0)
			{
				yield return null;
				if (!go.activeInHierarchy) yield break;
				seconds -= Time.deltaTime;
			}
			if (IsSpawned(instance)) Despawn(instance);
		}

		public void DespawnAll()
		{
			foreach (Transform instance in new List<Transform>(_spawned)) Despawn(instance);
		}
	}
}
