using Malee.Hive.Util;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityStandardAssets.ImageEffects;


/// <summary>
/// Frames the board from a computed orientation, plays the level intro, and applies zoom, shake,
/// grayscale and slow motion on top of that framing.
/// </summary>
public class PuzzleCamera : GameBehaviour {

#region Constants

	public const float MAX_BOARD_SCREEN_HEIGHT_NORMALIZED = 0.75f;

#endregion Constants

#region Structs

	/// <summary>
	/// A struct to keep determine a specific camera position and rotation.
	/// </summary>
	public struct Orientation {

		public Vector3 position;
		public Quaternion rotation;

		//	Initializes the struct with the provided position and rotation.
		public Orientation (Vector3 position, Quaternion rotation) {

			this.position	= position;
			this.rotation	= rotation;

		}

	}

#endregion Structs

#region Values

	//	Options that add buffer to the width and height of the camera view.
	public new float worldWidthBuffer	= 0;
	public float worldHeightBuffer		= 0;

	public float depthPadding;

	//	Used by the intro animation, to cross reference the camera when playing the intro.
	public PuzzleCameraIntroPath introPath;


	private bool m_IsGrayscale;
	private bool m_IsLookingAtPlayer;
	private bool m_IsShaking;

	//	Cache values to restore when resetting the camera.
	private float m_InitialFieldOfView;
	private Orientation m_InitialOrientation;
	private Color m_InitialColor;

	//	Cached components.
	private UnityEngine.Camera m_Camera;
	private FlareLayer m_Flare;

	[SerializeField]
	private new Grayscale grayscale;
	[SerializeField]
	private new BloomOptimized bloom;

	//	Used to determine what orientation the camera should animate towards.
	private Orientation _targetOrientation;

	private UnityEvent onReady = new UnityEvent ();

#endregion Values

#region Properties

	public Camera camera {
		get { return m_Camera; }
	}

#endregion Properties

#region Unity Methods

	/// <summary>
	/// The cached camera and flare components are read by every other method, so nothing may call
	/// into this object before Start has run.
	/// </summary>
	void Start () {

		//	Only do this once.
		SetProperties ();

	}

	void Update () {

		// Slow motion turns this on and only Reset turns it off, so the camera keeps turning
		// towards the player until Reset is called.
		if(m_IsLookingAtPlayer) {

			LookAtPlayer ();

		}

	}

#endregion Unity Methods

#region Events

	void OnLevelReady () {
		
		// The flare stays on for two seconds after the level is ready and is then turned off; a
		// missing flare layer is skipped.
		DOVirtual.DelayedCall (2f, () => {

			if (m_Flare) {

				m_Flare.enabled = false;

			}

		});

	}

#endregion Events

#region Public Methods

	//	Executes the camera intro with the provided settings.
	public void StartCamera (bool playIntro,
		PuzzleCameraIntroSettings settings,
		UnityAction onReady) {

		//	Initialize properties.
		this.onReady.RemoveAllListeners ();
		this.onReady.AddListener(onReady);

		// These values are captured before any intro movement, so Reset and MoveNormal return to
		// the computed framing rather than to wherever the intro left the camera.
		m_InitialFieldOfView = m_Camera.fieldOfView;
		m_InitialOrientation = GetNormalOrientation ();
		m_InitialColor = RenderSettings.ambientLight;
		_targetOrientation = GetNormalOrientation ();

		//	Logic for starting the intro of the camera.
		if (ApplicationGlobals.isLevelEditor) {

			// The level editor snaps straight to the framing and invokes onReady at once, without
			// waiting for any tween.
			transform.position = _targetOrientation.position;
			transform.rotation = _targetOrientation.rotation;

			this.onReady.Invoke ();

		} else if (playIntro) {

			// The intro path writes the camera transform every frame until it finishes and then
			// invokes onReady.
			introPath.Play (this,
				settings,
				_targetOrientation.position,
				_targetOrientation.rotation,
				() => this.onReady.Invoke ());

		} else {

			// Starts 7 units back along the view direction and dollies forward to the framing over
			// 2 seconds, after a 0.5 second delay.
			transform.position = _targetOrientation.position - _targetOrientation.rotation * Vector3.forward * 7f;
			transform.rotation = _targetOrientation.rotation;

			transform.DOMove (_targetOrientation.position, 2f).SetEase (Ease.InOutCubic).SetDelay (0.5f).OnComplete (() => this.onReady.Invoke ());

		}

	}

	public void MoveTopDown () {

		// Both branches give the same offset of 2 units downward, so board size does not change it
		// at present.
		Vector3 positionOffset = LevelManager.GetCurrentBoardSizeType () == LevelManager.BoardSize.Tiny ? Vector3.up * -2f : Vector3.up * -2f;

		PuzzleCamera.Orientation topDownView = GetTopDownOrientation ();

		transform.DOMove (topDownView.position + positionOffset, 1f).SetEase (Ease.OutQuad);
		transform.DORotate (topDownView.rotation.eulerAngles, 1f).SetEase (Ease.OutQuad);

	}

	public void MoveNormal () {

		transform.DOMove (m_InitialOrientation.position, 1f).SetEase (Ease.OutQuad);
		transform.DORotate (m_InitialOrientation.rotation.eulerAngles, 1f).SetEase (Ease.OutQuad);

	}

	//	Invokes the desired shader effect.
	public void SetGrayscaleColor () {
		
		m_IsGrayscale = true;
		// The ambient light is dimmed here, and SetNormalColor does not restore it; Reset restores
		// it from the cached initial colour.
		RenderSettings.ambientLight = new Color (0.4f, 0.4f, 0.4f);
		grayscale.enabled = true;

	}

	public void SetNormalColor () {

		m_IsGrayscale = false;
		grayscale.enabled = false;

		// Bloom and the depth texture mode are also turned off here, but SetGrayscaleColor never
		// turns them back on.
		bloom.enabled = false;

		m_Camera.depthTextureMode = DepthTextureMode.None;

	}

	public void SetSlowMotion() {

		// Time.timeScale is global, so every scaled tween and animation runs at half speed until
		// SetNormalMotion is called.
		Time.timeScale = 0.5f;
		m_IsLookingAtPlayer = true;

	}

	public void SetNormalMotion() {

		Time.timeScale = 1f;

	}

	//	Invokes desired camera effect.
	//	Zooms so that there is less buffer in the camera.
	public void ZoomToDeath () {

		// DOFieldOfView tweens toward an absolute 40 degrees, and ZoomFromDeath tweens back to the
		// field of view cached in StartCamera.
		m_Camera.DOFieldOfView (40f, 1f).SetEase (Ease.OutQuad);

	}

	public void ZoomToWin () {

	}

	//	Resets the camera to its previous field of view.
	public void ZoomFromDeath () {

		m_Camera.DOFieldOfView (m_InitialFieldOfView, 1f).SetEase (Ease.OutQuad);

	}

	public void Shake (bool isLevelEnd = false) {

		if (isLevelEnd) {

			m_IsShaking = true;

			// The level-end shake always starts, even while another shake is running, and the flag
			// is cleared only when this 2 second shake completes.
			m_Camera.DOShakePosition (2f, 0.25f, 8, 79f).SetDelay (0.52f).OnComplete (() => {
				m_IsShaking = false;
			}).SetEase (Ease.InQuad);

		} else {

			// A regular shake is skipped while another shake is running or while the camera is
			// tracking the player.
			if (!m_IsShaking && !m_IsLookingAtPlayer) {
				
				m_IsShaking = true;

				m_Camera.DOShakePosition (0.4f, 0.5f, 10, 90f).OnComplete (() => {

					m_IsShaking = false;

				});

			}

		}

	}

	//	Resets the camera back to its initial state.
	public void Reset () {

		m_IsLookingAtPlayer = false;

		//	Will determine what to return back to.
		SetNormalColor ();
		SetNormalMotion ();

		// MoveNormal and ZoomFromDeath both tween over 1 second, so the camera reaches its reset
		// pose after that time, not immediately.
		MoveNormal ();
		ZoomFromDeath ();

		// This must run after SetNormalColor, because the grayscale mode changes the ambient light
		// and SetNormalColor does not put it back.
		RenderSettings.ambientLight = m_InitialColor;

	}

#endregion Public Methods

#region Private Methods

	private void SetProperties () {

		//	Set flags to default values.
		m_IsGrayscale = false;
		m_IsLookingAtPlayer = false;
		m_IsShaking = false;

		//	Cache components.
		m_Camera = GetComponent<UnityEngine.Camera>();
		m_Flare = GetComponent<FlareLayer>();

		// Wider screens get extra width buffer, which moves the framing camera further back. The
		// buffer is doubled below, so 2.9 adds 5.8 world units.
		if (Device.IsAspectRatioBigger (Device.ASPECT_RATIO_IPAD)) {
			worldWidthBuffer = 2.9f;
		}

		// The scene must contain a SceneFog, or this line throws before the effects are reset.
		m_Camera.backgroundColor = FindObjectOfType<SceneFog>().color;

		//	Reset camera effect flags on awake.
		SetNormalColor ();
		SetNormalMotion ();

	}

	private void SwapShader () {

		if(m_IsGrayscale) {
			SetNormalColor 	();
		} else {
			SetGrayscaleColor ();
		}

	}
		
	/// <summary>
	/// Poses the transform temporarily to measure the view, then restores the original position and
	/// rotation and returns the pose it found. Width and height are board tiles times 2.25 plus
	/// twice the buffer, so 6 tiles with no buffer span 13.5 units.
	/// </summary>
	private Orientation GetNormalOrientation () {
		
		LevelManager.BoardSize boardSize = LevelManager.GetCurrentBoardSizeType ();

		Vector3 currentPosition = transform.position;
		Quaternion currentRotation = transform.rotation;

		Vector3 rotationAmount = Vector3.zero;

		if (boardSize == LevelManager.BoardSize.Tiny) {

			rotationAmount = new Vector3 (68f, 0f, 0f);

		} else if (boardSize == LevelManager.BoardSize.Medium) {

			rotationAmount = new Vector3 (68f, 0f, 0f);

		} else {

			rotationAmount = new Vector3 (72f, 0f, 0f);

		}

		transform.rotation = Quaternion.Euler (rotationAmount);

		//	The width of the field of view in game units for the camera defined in world space.
		float targetWorldWidth = PuzzleTilesManager.instance.boardWidth * PuzzleGlobals.TILE_GAP + (worldWidthBuffer * 2f);
		//	The height of the field of view in game units for the camera defined in world space.
		float targetWorldHeight = PuzzleTilesManager.instance.boardHeight * PuzzleGlobals.TILE_GAP + (worldHeightBuffer * 2f);

		//	Half the width and height.
		float targetHalfWidth = 0.5f * targetWorldWidth;
		float targetHalfHeight = 0.5f * targetWorldHeight;

		//	Initialize vaues to cache later.
		Vector3 upperLeft, upperRight, lowerLeft, lowerRight;

		//	Compute current screen bounds from a distance away;
		FreeScreenUtility.GetWorldScreenBounds (m_Camera, Vector3.Distance (transform.position, PuzzleTilesManager.instance.transform.position), out upperLeft, out upperRight, out lowerLeft, out lowerRight);

		//	Calculate the depth for the target width using the current screen bounds computed above.
		float targetDepth = FreeScreenUtility.GetDepthForTargetWidth (m_Camera, targetWorldWidth);

		Vector3 origin = PuzzleTilesManager.instance.transform.position;

		Vector3 leftPointTop = new Vector3 (origin.x - targetHalfWidth, origin.y, origin.z);
		Vector3 rightPointTop = new Vector3 (origin.x + targetHalfWidth, origin.y, origin.z);

		Vector3 leftPointBottom = new Vector3 (origin.x - targetHalfWidth, origin.y, origin.z - targetHalfHeight);
		Vector3 rightPointBottom = new Vector3 (origin.x + targetHalfWidth, origin.y, origin.z - targetHalfHeight);

		Vector2 leftPointTopScreenPosition = m_Camera.WorldToScreenPoint (leftPointTop);
		Vector2 rightPointTopScreenPosition = m_Camera.WorldToScreenPoint (rightPointTop);

		Vector2 leftPointBottomScreenPosition = m_Camera.WorldToScreenPoint (leftPointBottom);
		Vector2 rightPointBottomScreenPosition = m_Camera.WorldToScreenPoint (rightPointBottom);

		float topScreenWidth = Mathf.Abs (leftPointTopScreenPosition.x - rightPointTopScreenPosition.x);
		float bottomScreenWidth = Mathf.Abs (leftPointBottomScreenPosition.x - rightPointBottomScreenPosition.x);

		// The board's near edge is projected wider than the far edge, so the width depth is scaled
		// by the ratio of those two screen widths.
		float widthRatio = bottomScreenWidth / topScreenWidth;
		targetDepth *= widthRatio;

		//	Get the depth for the target height.
		float targetDepthAdjustedForHeight = FreeScreenUtility.GetDepthForTargetHeight (m_Camera, targetWorldHeight * 1.25f);

		float finalDepth = targetDepth;

		if (targetDepthAdjustedForHeight > targetDepth) {
			finalDepth = targetDepthAdjustedForHeight;
		}

		origin -= transform.forward * finalDepth;

		//	Update the camera position to come back to the required depth.
		transform.position = origin;

		FreeScreenUtility.GetWorldScreenBounds (m_Camera, Vector3.Distance (transform.position, PuzzleTilesManager.instance.transform.position), out upperLeft, out upperRight, out lowerLeft, out lowerRight);

		Vector3 pointFarTop = PuzzleTilesManager.instance.transform.position;

		Vector3 finalPointTop = new Vector3 (pointFarTop.x, pointFarTop.y, pointFarTop.z + targetHalfHeight);
		Vector3 finalPointBottom = new Vector3 (pointFarTop.x, pointFarTop.y, pointFarTop.z - targetHalfHeight);

		//	Delta offset for the local Z axis.
		float d = Mathf.Abs ((finalPointBottom.z - lowerLeft.z));

		Vector2 finalCamPointTopPosition = m_Camera.WorldToScreenPoint (finalPointTop);
		Vector2 finalCamPointBottomPosition = m_Camera.WorldToScreenPoint (finalPointBottom);

		float distanceFromTopOfScreenToPoint = (Screen.height - finalCamPointTopPosition.y);
		float distanceFromBottomOfScreenToPoint = finalCamPointBottomPosition.y;

		// Compares the screen margin above the board with the margin below it. A ratio of 1 gives
		// no shift, and a ratio under 1 moves the camera forward by part of d.
		float screenSpaceRatio = distanceFromTopOfScreenToPoint / distanceFromBottomOfScreenToPoint;

		float percentageOfD = d - (screenSpaceRatio * d);

		origin += Vector3.forward * percentageOfD;

		// depthPadding is added along world Z, not along the camera's view direction.
		origin.z += depthPadding;

		//	Compute the starting position for the camera as the center of the given bounds.
		Orientation orientation = new Orientation (origin, transform.rotation);

		//	Reset the camera to the cached position and rotation.
		transform.position = currentPosition;
		transform.rotation = currentRotation;

		//	Return computed orientation.
		return orientation;

	}

	/// <summary>
	/// Uses the same steps as GetNormalOrientation, only with steeper angles; a change to one
	/// method should be mirrored in the other.
	/// </summary>
	private Orientation GetTopDownOrientation () {

		LevelManager.BoardSize boardSize = LevelManager.GetCurrentBoardSizeType ();

		Vector3 currentPosition = transform.position;
		Quaternion currentRotation = transform.rotation;

		Vector3 rotationAmount = Vector3.zero;

		if (boardSize == LevelManager.BoardSize.Tiny) {

			rotationAmount = new Vector3 (75f, 0f, 0f);

		} else if (boardSize == LevelManager.BoardSize.Medium) {

			rotationAmount = new Vector3 (75f, 0f, 0f);

		} else {

			rotationAmount = new Vector3 (79f, 0f, 0f);

		}

		transform.rotation = Quaternion.Euler (rotationAmount);

		//	The width of the field of view in game units for the camera defined in world space.
		float targetWorldWidth = PuzzleTilesManager.instance.boardWidth * PuzzleGlobals.TILE_GAP + (worldWidthBuffer * 2f);
		//	The height of the field of view in game units for the camera defined in world space.
		float targetWorldHeight = PuzzleTilesManager.instance.boardHeight * PuzzleGlobals.TILE_GAP + (worldHeightBuffer * 2f);

		//	Half the width and height.
		float targetHalfWidth = 0.5f * targetWorldWidth;
		float targetHalfHeight = 0.5f * targetWorldHeight;

		//	Initialize vaues to cache later.
		Vector3 upperLeft, upperRight, lowerLeft, lowerRight;

		//	Compute current screen bounds from a distance away;
		FreeScreenUtility.GetWorldScreenBounds (m_Camera, Vector3.Distance (transform.position, PuzzleTilesManager.instance.transform.position), out upperLeft, out upperRight, out lowerLeft, out lowerRight);

		//	Calculate the depth for the target width using the current screen bounds computed above.
		float targetDepth = FreeScreenUtility.GetDepthForTargetWidth (m_Camera, targetWorldWidth);

		Vector3 origin = PuzzleTilesManager.instance.transform.position;

		Vector3 leftPointTop = new Vector3 (origin.x - targetHalfWidth, origin.y, origin.z);
		Vector3 rightPointTop = new Vector3 (origin.x + targetHalfWidth, origin.y, origin.z);

		Vector3 leftPointBottom = new Vector3 (origin.x - targetHalfWidth, origin.y, origin.z - targetHalfHeight);
		Vector3 rightPointBottom = new Vector3 (origin.x + targetHalfWidth, origin.y, origin.z - targetHalfHeight);

		Vector2 leftPointTopScreenPosition = m_Camera.WorldToScreenPoint (leftPointTop);
		Vector2 rightPointTopScreenPosition = m_Camera.WorldToScreenPoint (rightPointTop);

		Vector2 leftPointBottomScreenPosition = m_Camera.WorldToScreenPoint (leftPointBottom);
		Vector2 rightPointBottomScreenPosition = m_Camera.WorldToScreenPoint (rightPointBottom);

		float topScreenWidth = Mathf.Abs (leftPointTopScreenPosition.x - rightPointTopScreenPosition.x);
		float bottomScreenWidth = Mathf.Abs (leftPointBottomScreenPosition.x - rightPointBottomScreenPosition.x);

		float widthRatio = bottomScreenWidth / topScreenWidth;
		targetDepth *= widthRatio;

		//	Get the depth for the target height.
		float targetDepthAdjustedForHeight = FreeScreenUtility.GetDepthForTargetHeight (m_Camera, targetWorldHeight * 1.25f);

		float finalDepth = targetDepth;

		if (targetDepthAdjustedForHeight > targetDepth) {
			finalDepth = targetDepthAdjustedForHeight;
		}

		origin -= transform.forward * finalDepth;

		//	Update the camera position to come back to the required depth.
		transform.position = origin;

		FreeScreenUtility.GetWorldScreenBounds (m_Camera, Vector3.Distance (transform.position, PuzzleTilesManager.instance.transform.position), out upperLeft, out upperRight, out lowerLeft, out lowerRight);

		Vector3 pointFarTop = PuzzleTilesManager.instance.transform.position;

		Vector3 finalPointTop = new Vector3 (pointFarTop.x, pointFarTop.y, pointFarTop.z + targetHalfHeight);
		Vector3 finalPointBottom = new Vector3 (pointFarTop.x, pointFarTop.y, pointFarTop.z - targetHalfHeight);

		//	Delta offset for the local Z axis.
		float d = Mathf.Abs ((finalPointBottom.z - lowerLeft.z));

		Vector2 finalCamPointTopPosition = m_Camera.WorldToScreenPoint (finalPointTop);
		Vector2 finalCamPointBottomPosition = m_Camera.WorldToScreenPoint (finalPointBottom);

		float distanceFromTopOfScreenToPoint = (Screen.height - finalCamPointTopPosition.y);
		float distanceFromBottomOfScreenToPoint = finalCamPointBottomPosition.y;

		float screenSpaceRatio = distanceFromTopOfScreenToPoint / distanceFromBottomOfScreenToPoint;

		float percentageOfD = d - (screenSpaceRatio * d);

		origin += Vector3.forward * percentageOfD;

		origin.z += depthPadding;

		//	Compute the starting position for the camera as the center of the given bounds.
		Orientation orientation = new Orientation (origin, transform.rotation);

		//	Reset the camera to the cached position and rotation.
		transform.position = currentPosition;
		transform.rotation = currentRotation;

		//	Return computed orientation.
		return orientation;

	}

	private void LookAtPlayer () {

		Vector3 desiredPosition = PuzzleEntitiesManager.instance.player.transform.position;

		Quaternion desiredRotation = Quaternion.LookRotation (desiredPosition - transform.position);

		// Because the factor depends on frame time, the camera approaches the player gradually and
		// never snaps in one frame. At 60 fps each frame covers about 3% of the remaining angle.
		transform.rotation = Quaternion.Slerp (transform.rotation, desiredRotation, Time.deltaTime * 2f);

	}

#endregion Private Methods

}
