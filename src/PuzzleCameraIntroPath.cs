using Malee.Hive.Util;
using DG.Tweening;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening.Core.Easing;


/// <summary>
/// Drives the camera from an animation clip, then blends it onto a generated path. OnPlayerIntro
/// and OnCameraSplineStart are called only by events in that clip.
/// </summary>
public class PuzzleCameraIntroPath : MonoBehaviour {

#region Values

	[SerializeField]
	private new Animation animation;
	[SerializeField]
	private Transform splineTransform;
	[SerializeField]
	private PuzzleCameraIntroSettings defaultSettings;

	private PuzzleCamera camera;
	private PuzzleCameraIntroSettings settings;

	private bool moveOnSpline;
	private Vector3 targetPosition;
	private Quaternion targetRotation;
	private float splineStartTime;
	private UnityAction onComplete;

	private bool isComplete;

#endregion Values

#region Public Methods

	public void Play (PuzzleCamera camera,
		PuzzleCameraIntroSettings settings,
		Vector3 targetPosition,
		Quaternion targetRotation,
		UnityAction onComplete) {

		this.onComplete = onComplete;

		this.camera = camera;
		// A null settings argument falls back to the serialized default settings.
		this.settings = settings ?? defaultSettings;
		this.targetPosition = targetPosition;
		this.targetRotation = targetRotation;

		isComplete = false;
		moveOnSpline = false;

		//	Play the camera animation.
		animation.Stop ();
		animation.clip = this.settings.animation;
		animation.Play ();

	}

#endregion Public Methods

#region Private Methods

	/// <summary>
	/// Runs in LateUpdate, so it overrides any tween that moved the camera earlier in the same
	/// frame.
	/// </summary>
	private void LateUpdate () {

		//	Only do the following if a camera is present.
		if (camera) {

			//	Get the current camera transform values.
			Vector3 position = camera.transform.position;
			Quaternion rotation = camera.transform.rotation;

			//	Update the values of the camera transforms to the animated ones.
			if (animation.isPlaying) {

				// The animated pose wins only while the clip plays. After the clip ends, the
				// camera's own pose is the start of the blend.
				position = animation.transform.position;
				rotation = animation.transform.rotation;

			}

			//	Blend in to the position of the spline transform.
			if (moveOnSpline && settings) {

				//	Calculate the fraction of the blend between the last animation frame and the spline.
				float elapsedTime = Time.time - splineStartTime;
				// With the default blend time of 0.2, the blend is fully on the spline 0.2 seconds
				// after the spline starts.
				float blendFraction = Mathf.InverseLerp (0f, settings.blendTime, elapsedTime);

				//	Evaluate the fraction on the blend curve to get the eased value for the weigth of the blend.
				float easedBlendFraction = settings.animationBlendEase.Evaluate (blendFraction);

				//	Calculate the total time needed for the spline to finish.
				float maxSplineTime = Mathf.Max (settings.blendTime,
					settings.positionPathTime,
					settings.rotationPathTime);

				//	Update transforms.
				position = Vector3.Lerp (position, splineTransform.position, easedBlendFraction);
				rotation = Quaternion.Slerp (rotation, splineTransform.rotation, easedBlendFraction);

				// The default times give max(0.2, 4, 5) = 5 seconds. isComplete makes onComplete
				// fire once, and disabling the object ends LateUpdate.
				if (elapsedTime >= maxSplineTime
					&& !isComplete
					&& onComplete != null) {

					isComplete = true;
					onComplete.Invoke ();
					OnCameraEnd ();

				}

			}

			//	Update the camera transform.
			camera.transform.position = position;
			camera.transform.rotation = rotation;

		}

	}

#endregion Private Methods

#region Event Methods

	private void OnCameraEnd () {

		gameObject.SetActive (false);

	}

	private void OnPlayerIntro () {

		//	Cache components.
		Player player = PuzzleEntitiesManager.instance.player;

		//	Finish setting up the player.
		player.gameObject.SetActive (true);
		player.EnterLevel (true);

	}

	private void OnCameraSplineStart () {

		//	Start blending onto the spline.
		moveOnSpline = true;
		splineStartTime = Time.time;

		Vector3 origin = animation.transform.position;
		Vector3 destination = targetPosition;

		//	Check for settings.
		if (!settings) {

			//	Could not find any settings, it this usually in the level editor if
			//	an animation has been attached but the transforms haven't.
			//
			//	If this happens, snap the spline to the target transfrom and cancel
			//	the lerpinng.
			splineTransform.position = destination;
			splineTransform.rotation = targetRotation;
			Debug.LogWarning ("Could not animate camera intro spline, no settings provided!");
			return;

		}

		//	Generate an eased spline with the destination as the end point.
		Vector3[] points = new Vector3[settings.splinePoints];

		EaseFunction xEaseFunction = EaseManager.ToEaseFunction (settings.curveGenX);	
		EaseFunction yEaseFunction = EaseManager.ToEaseFunction (settings.curveGenY);	
		EaseFunction zEaseFunction = EaseManager.ToEaseFunction (settings.curveGenZ);	

		for (int i = 0; i < points.Length; i++) {

			// The points are spaced evenly from 0 to 1 and include both ends; with 10 points the
			// step is 1/9. A single point divides by zero and gives NaN.
			float fraction = Mathf.InverseLerp (0f, points.Length - 1f, i);

			//	Sample an eased position
			float easedX = Mathf.Lerp (origin.x, destination.x, xEaseFunction (fraction, 1f, 0f, 0f));
			float easedY = Mathf.Lerp (origin.y, destination.y, yEaseFunction (fraction, 1f, 0f, 0f));
			float easedZ = Mathf.Lerp (origin.z, destination.z, zEaseFunction (fraction, 1f, 0f, 0f));

			//	Set the point in the spline.
			points [i] = new Vector3 (easedX, easedY, easedZ);

		}
			
		//	Reset the spline transform.
		splineTransform.position = origin;
		splineTransform.rotation = animation.transform.rotation;

		//	Tween the "spline" transform along the path to the destination.
		splineTransform.DOPath (points, settings.positionPathTime, PathType.CatmullRom, PathMode.Full3D, points.Length, null)
			.SetEase (settings.cameraPositionEase);

		//	Tween the rotataion of the spline transrfom to the correct rotation.
		splineTransform.DORotate (targetRotation.eulerAngles, settings.rotationPathTime)
			.SetEase (settings.cameraRotationEase);

	}

#endregion Event Methods

}
