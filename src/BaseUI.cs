/*
 * Base for a canvas-holding UI root that takes its Canvas camera and CanvasScaler reference
 * resolution from the application and Device settings, then lets subclasses initialize. Awake and
 * Start each do nothing while ApplicationManager.instance is null, so SetProperties runs before
 * Initialize only if the manager exists at both steps.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

/* ############################################################################## */

public class BaseUI : UIBehaviour
{
/* COMPONENTS */

	public ScreenManager screenManager;

/* PROPERTIES */

	protected Canvas _canvas;
	protected CanvasScaler _resolution;

/* GETTER/SETTER */

	public Canvas canvas
	{
		get { return _canvas; }
	}

/* ############################################################################## */
/* MONO */
/* ############################################################################## */

	protected override void Awake()
	{		
		if (ApplicationManager.instance != null)
		{
			SetProperties ();
		}
	}

	protected override void Start()
	{
		if (ApplicationManager.instance != null)
		{
			Initialize ();
		}
	}

/* ############################################################################## */
/* VIRTUAL FUNCTIONS */
/* ############################################################################## */

	public virtual void UnloadAssets()
	{
		
	}

	public virtual void EnableUI()
	{
		// Re-shows the manager's active screens without callbacks, so the active list stays as it
		// was; DisableUI mirrors this.
		screenManager.ShowActiveScreens ();
	}

	public virtual void DisableUI()
	{
		screenManager.HideActiveScreens ();
	}

	public void RefreshCanvas()
	{
		// Deactivating and then reactivating the canvas GameObject runs its components' OnDisable
		// and OnEnable in turn.
		_canvas.gameObject.SetActive (false);
		_canvas.gameObject.SetActive (true);
	}

/* ############################################################################## */
/* SET PROPERTIES */
/* ############################################################################## */

	protected virtual void SetProperties()
	{
		_canvas = GetComponent<Canvas> ();
		_canvas.worldCamera = ApplicationManager.instance.uiCamera;

		_resolution = GetComponent<CanvasScaler>();
		_resolution.referenceResolution = new Vector2 (Device.RESOLUTION_WIDTH, Device.RESOLUTION_HEIGHT);
	}

	protected virtual void Initialize()
	{
		
	}
}
