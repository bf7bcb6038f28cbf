/*
 * Runs a collectible orb that bobs and spins on the board until collected, then flies its mesh
 * from the 3D scene to the puzzle footer's hint button. OnCollect swaps the container for the
 * collect effect, records the orb outside the level editor, and hands the mesh to MoveMeshToUI.
 * MoveMeshToUI moves the mesh under the UI while keeping its place and size on screen, then tweens
 * it along a path. When the path ends, it plays the end effects, refreshes the footer's orb
 * display and later despawns the token.
 */
using System.Collections.Generic;
using System.Linq;
using Malee.Hive.Util;
using DG.Tweening;
using UnityEngine;


public class FloatingOrb : FloatingToken {

	public Wobble positionWobble;
	public Wobble rotationWobble;

	public Transform model;
	public Transform mesh;
	public GameObject container;
	public GameObject collectEffect;

	public SoundClip endSound;

	[SerializeField]
	private Vector3[] pathPoints;
	[SerializeField]
	private ParticleSystem orbTrail;
	[SerializeField]
	private ParticleSystem orbBurst;
	[SerializeField]
	private ParticleSystem orbSparks;
	[SerializeField]
	private AnimationCurve pathMoveCurve;
	[SerializeField]
	private AnimationCurve pathScaleCurve;
	[SerializeField]
	private AnimationCurve pathRotateCurve;
	[SerializeField]
	private Material uiMaterial;

	public float duration = 2.1f;

	protected override void OnInitialize () {

		name = "Floating Orb - " + _coordinate;

	}

	protected override void OnCollect () {

		container.SetActive (false);

		collectEffect.SetActive (true);
		collectEffect.transform.rotation = model.rotation;

		if (!ApplicationGlobals.isLevelEditor) {
			User.Instance.CollectOrb (LevelManager.currentLevel);
		}

		// remove is true here, so the token is despawned 1.1 seconds after the flight finishes.
		MoveMeshToUI (mesh, orbTrail, orbBurst, orbSparks, duration, true);
	}

	protected override void OnUpdate () {

		model.localPosition = positionWobble.Update ();
		// Adds 2 degrees each frame, so the spin speed follows the frame rate.
		model.localEulerAngles += Vector3.up * 2f;

	}

	private void MoveMeshToUI (Transform mesh, ParticleSystem trail, ParticleSystem burst, ParticleSystem sparks, float duration, bool remove) {

		collectSound.Play ();

		trail.gameObject.SetActive (true);
		trail.Play ();

		sparks.gameObject.SetActive (true);
		sparks.Play ();

		Transform target = PuzzleManager.instance.puzzleUI.footer.hintButton.transform;

		//	Scale the orb fruit towards the acutal screen scale of the UI.
		MeshRenderer renderer = mesh.GetComponent<MeshRenderer> ();
		renderer.material = uiMaterial;

		Camera from = PuzzleManager.instance.gameCamera.camera;
		Camera to = ApplicationManager.instance.uiCamera;

		// Measured under the game camera before reparenting, so the on-screen size can be matched
		// after the move.
		Rect fromBounds = CameraUtil.BoundsToScreenRect (from, renderer.bounds);

		//	Translate mesh to screenspace.
		Vector3 a = from.WorldToScreenPoint (mesh.position);

		//	Screenspace mesh to viewportspace.
		Vector3 b = to.ScreenToWorldPoint (a);

		//	Resolve rotation from view of main camera.
		Quaternion c = Quaternion.Inverse (from.transform.rotation) * mesh.rotation;

		//	Cache the localScale of the current mesh.
		Vector3 currentLocalScale = mesh.localScale;

		//	Assign mesh to the canvas.
		Vector3 alignCanvas = ApplicationManager.instance.WorldToCanvas (b, PuzzleManager.instance.ui.canvas);

		// worldPositionStays is false, so the mesh's position and rotation are set right after
		// from the converted screen point and camera-relative rotation.
		mesh.SetParent (PuzzleManager.instance.puzzleUI.footer.transform, false);
		mesh.position = alignCanvas;
		mesh.rotation = c;
		mesh.gameObject.layer = LayerMask.NameToLayer("UI");

		Rect toBounds = CameraUtil.BoundsToScreenRect (to, renderer.bounds);

		float s = Mathf.Max (fromBounds.width, fromBounds.height);
		float t = Mathf.Max (toBounds.width, toBounds.height);
		// Scales by the ratio of the largest screen-rect side before and after the move so the
		// on-screen size holds; for example, 120 px under the game camera and 40 px under the UI
		// camera triples the local scale.
		mesh.localScale = currentLocalScale * (s / t);

		List<Vector3> tempPath = new List<Vector3> ();

		// Each path point is a viewport coordinate turned into a world point by the UI camera; the
		// hint button is appended as the final point.
		for (int i = 0; i < this.pathPoints.Length; i++) {

			tempPath.Add (to.ViewportToWorldPoint (this.pathPoints [i]));

		}

		tempPath.Add (target.position);

		mesh.DOScale (3241f, duration).SetEase (pathScaleCurve);
		mesh.DOLocalRotate (new Vector3 (0f, 180f, 0f), duration, RotateMode.FastBeyond360).SetEase (pathRotateCurve);

		mesh.DOPath (tempPath.ToArray (), duration, PathType.CatmullRom, PathMode.Ignore, 10).SetEase(pathMoveCurve).OnComplete (() => {

			renderer.enabled = false;
			endSound.Play ();

			burst.gameObject.SetActive (true);
			burst.Play ();

			if (remove) {

				// A third argument of false makes the delay follow Time.timeScale.
				DOVirtual.DelayedCall (1.1f, () => {

					Remove ();

				}, false);

			}

			// Runs right away, while the Remove call is still pending.
			PuzzleManager.instance.puzzleUI.footer.UpdateOrbs ();

		});

	}
}
