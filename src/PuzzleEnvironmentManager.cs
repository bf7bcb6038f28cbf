using UnityEngine;

/// <summary>
/// Manages the currently loaded environment shown on the outer perimeter of the board
/// </summary>
public class PuzzleEnvironmentManager : Singleton<PuzzleEnvironmentManager>
{
	BaseEnvironment _environment;

	//SINGLETON
	public static PuzzleEnvironmentManager instance
	{
		get { return _instance; }
	}

	//PROPERTIES
	public BaseEnvironment environment
	{
		get { return _environment; }
	}

	//FUNCTIONS
	public T GetEnvironment<T>() where T : BaseEnvironment
	{
		return _environment as T;
	}
	public void UnloadAssets()
	{
		// Only drops the reference; the spawned object stays in the scene.
		_environment = null;
	}

	//OVERRIDE
	protected override void SetProperties ()
	{
		// Existing environment children are destroyed before spawning so only one environment
		// stays under this object.
		RemoveInitialInstances();
		SpawnEnvironment();
	}
	
	void RemoveInitialInstances()
	{
		//REMOVE ANY PREVIOUSLY ASSIGNED DEPENDENCIES
		BaseEnvironment[] previews = GetComponentsInChildren<BaseEnvironment>();
		for (int i = 0; i < previews.Length; i++)
		{
			Destroy(previews[i].gameObject);
		}
	}   	
	void SpawnEnvironment()
	{
		//SPAWN NEW ENVIRONMENT
		_environment = PuzzleManager.instance.pool.Spawn(PuzzleLocationsManager.instance.currentLocation.environment.environment.transform, Vector3.zero, Quaternion.identity, transform).GetComponent<BaseEnvironment>();
	}
}
