using DG.Tweening;
using UnityEngine;


//	This object contains settings that can be used to customize
//	camera intro animations for different levels.
//
//	The splines generated here serve to create a smooth camera intro
//	to the game, but the actual animation is in the animation clip
//	called "Camera Intro Animation." The spline is simply a
//	fallback in case the designer didn't lay out a proper path in
//	the animation, so no actual modifications can be made in the
//	spline designer.
[CreateAssetMenu]
public class PuzzleCameraIntroSettings : ScriptableObject {

	//	The speed curve that the camera uses to get to the
	//	final position in the intro.
	public AnimationCurve cameraPositionEase;

	//	The rotation curve the camera uses to reach the
	//	final rotation.
	public AnimationCurve cameraRotationEase;

	//	Fade out curves for blending the camera from the
	//	raw animation to the automatic spline.
	public AnimationCurve animationBlendEase;

	//	The animation to use for the level.
	public AnimationClip animation;

	//	The time the camera takes to reach its final position in the spline.
	public float positionPathTime			= 4f;

	//	The time the camera takes to reach its final rotation in the spline.
	public float rotationPathTime			= 5f;

	//	The time the camera takes to blend back to the normal camera position.
	public float blendTime					= 0.2f;

	//	The curves that are generated when the spline for the camera are generated.
	public Ease curveGenX					= Ease.InOutQuad;
	public Ease curveGenY					= Ease.InCirc;
	/// <summary>
	/// Feeds a Mathf.Lerp without clamping, so eases that overshoot move the camera past the
	/// straight line between the start and the destination.
	/// </summary>
	public Ease curveGenZ					= Ease.OutCirc;

	//	The number of points to generate on the spline.
	public int splinePoints					= 10;

}
