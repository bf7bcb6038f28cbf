using UnityEngine;

/// <summary>
/// Unity calls the empty Start once before the first frame, so this component currently has no
/// effect.
/// </summary>
public class NotificationTestScene : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}

}
