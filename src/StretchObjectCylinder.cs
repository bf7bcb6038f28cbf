/*
 * Stretches this object between pointOne and pointTwo like the cube version, but halves the
 * distance for the y scale and takes the Renderer from itself or a child. It stretches once in
 * Start and then each LateUpdate while stretchOnUpdate is set.
 */
using UnityEngine;

public class StretchObjectCylinder : MonoBehaviour {

	public GameObject pointOne, pointTwo;
	private Transform rotateTransform;
	public bool stretchOnUpdate;
	
	private Renderer myRender;
	
	private float startY;
	private Vector2 startScaling;
	
	// Use this for initialization
	void Start () {
		
		rotateTransform = transform.parent;
		
		startY = transform.localScale.y;

		myRender = GetComponentInChildren<Renderer> ();
		startScaling = myRender.material.GetTextureScale ("_MainTex");
		
		StretchBetweenPoints ();
	}
	
	/// <summary>
	/// LateUpdate runs after every Update call in the frame, so the stretch uses point positions
	/// already moved this frame.
	/// </summary>
	void LateUpdate () {
		
		if (stretchOnUpdate) {
			StretchBetweenPoints ();
		}
	}
	
	private void StretchBetweenPoints(){
		
		Vector3 current = transform.localScale;
		
		// The y scale is half the distance: points 6 units apart give a y scale of 3.
		current.y = Vector3.Distance (pointOne.transform.position, pointTwo.transform.position) / 2;
		
		Vector3 positionBetweenPoints = (pointOne.transform.position + pointTwo.transform.position) / 2;
		rotateTransform.transform.position = positionBetweenPoints;
		
		transform.localScale = current;
		
		rotateTransform.LookAt (pointTwo.transform.position);
		
		ScaleTexture ();
		
	}
	
	private void ScaleTexture(){

		// Because y scale is already halved, the ratio compares halved lengths against the
		// starting scale, so with startY 1 and points 6 apart the tiling grows threefold.
		float ratio = transform.localScale.y / startY;
		Vector2 scale = startScaling;
		
		scale.y *= ratio;
		
		myRender.material.SetTextureScale ("_MainTex", scale);
		
	}
}
