/*
 * Turns the object every frame so that its forward axis points at the world position
 * `lookAtCoords`.
 */
using UnityEngine;

public class SpotlightBeam : MonoBehaviour
{
	public Vector3 lookAtCoords;

	private void Update()
	{
		this.transform.LookAt(lookAtCoords);
	}
}
