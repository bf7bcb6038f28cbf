/*
 * Stores one instance of T, but only when ApplicationManager already exists; otherwise it calls
 * LoadApplication instead. SetProperties runs in Awake before Initialize runs in Start.
 */
using UnityEngine;

public class Singleton<T> : GameBehaviour where T : GameBehaviour
{
	protected static T _instance;
	public static T instance { get { return _instance; } }

	void Awake()
	{
		if (ApplicationManager.instance != null) {
			_instance = this as T;
			SetProperties ();
		}
		else
			LoadApplication ();
	}

	void Start()
	{
		if (ApplicationManager.instance != null)
			Initialize ();
	}

	void Destroy()
	{
		_instance = null;
	}

	protected virtual void SetProperties() {}
	protected virtual void Initialize() {}
	protected virtual void LoadApplication() {}
}
