/*
 * Stretches this object between pointOne and pointTwo and keeps its texture tiling in proportion
 * to its length. Start caches the parent, the starting y scale and the starting "_MainTex" tiling,
 * then stretches once. Update repeats the stretch only while stretchOnUpdate is set.
 */
using UnityEngine;

public class StretchObjectCube : MonoBehaviour {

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

		myRender = GetComponent<Renderer> ();
		startScaling = myRender.material.GetTextureScale ("_MainTex");

		StretchBetweenPoints ();
	}
	
	void Update () {

		if (stretchOnUpdate) {
			StretchBetweenPoints ();
		}
	}

	private void StretchBetweenPoints(){

		Vector3 current = transform.localScale;

		//y scale is distance
		current.y = Vector3.Distance (pointOne.transform.position, pointTwo.transform.position);
		
		Vector3 positionBetweenPoints = (pointOne.transform.position + pointTwo.transform.position) / 2;

		// The parent, not this object, is moved to the midpoint and turned toward pointTwo by
		// LookAt, so this object must sit as a child of that parent.
		rotateTransform.transform.position = positionBetweenPoints;

		transform.localScale = current;

		rotateTransform.LookAt (pointTwo.transform.position);

		ScaleTexture ();

	}

	private void ScaleTexture(){

		// Tiling grows with length relative to the start: startY 1 and a distance of 4 give ratio
		// 4, so the y tiling is four times its starting value.
		float ratio = transform.localScale.y / startY;
		Vector2 scale = startScaling;

		scale.y *= ratio;

		myRender.material.SetTextureScale ("_MainTex", scale);

	}
}
