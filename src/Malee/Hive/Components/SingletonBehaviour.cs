using System;
using System.Reflection;
using UnityEngine;

namespace Malee.Hive.Components
{
	/*-----------------------------------------------------------------------
	 * SingletonBehaviour
	 * -----------------------------------------------------------------------
	 * A traditional singleton class for Monobehaviours, meant to be placed
	 * or included in Monobehaviours.
	 *---------------------------------------------------------------------*/
	
	public abstract class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		/// <summary>
		/// Cached after the first lookup; Unity's overloaded bool test treats a destroyed component
		/// as missing, so a destroyed instance is looked up again.
		/// </summary>
		private static T instance;

		public static T Instance
		{
			get {
				if (!instance) {
					instance = GetInstance();
				}
				return instance;
			}
		}

		public static bool HasInstance
		{
			get {
				// Reports scene presence without creating a default instance or destroying
				// duplicates.
				return instance ? true : FindObjectsOfType<T>().Length > 0;
			}
		}

		private static T GetInstance()
		{
			// Only finds active objects; the first returned is kept and every other match has its
			// GameObject destroyed.
			T[] instances = FindObjectsOfType<T>();
			int count = instances.Length;
			if (count > 0) {
				// In the case that we find more than one instance, destroy all others except the first.
				for (int i = 1; i < count; i++) {
					Destroy(instances[i].gameObject);
				}
				return instances[0];
			} else if (typeof(Default).IsAssignableFrom(typeof(T))) {
				// If there is no instance but the class extends Default, we can create the default instance.
				return CreateDefaultInstance();
			}
			// Reached when no instance exists and T does not derive from Default.
			throw new MissingReferenceException("Unable to find Singleton for type " + typeof(T).Name);
		}

		private static T CreateDefaultInstance()
		{
			// The component is added at construction, so the new GameObject carries T and is named
			// after it.
			GameObject go = new GameObject(typeof(T).Name, new Type[] { typeof(T) });
			return go.GetComponent<T>();
		}

		/// <summary>
		/// Derive from this instead to have a missing instance created on demand rather than
		/// throwing.
		/// </summary>
		public abstract class Default : SingletonBehaviour<T>
		{
		}
	}   
}
