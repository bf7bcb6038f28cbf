/*
 * Static screen metrics that map real pixels to a fixed 1500-unit-wide reference layout.
 * Initialize computes them once: scaleFactor is the pixel width divided by RESOLUTION_WIDTH, and
 * width, height and aspect ratio describe the screen in reference units. GetScaledValue converts
 * pixels to reference units and GetFixedValue converts back; both need Initialize to have run
 * first.
 */
using UnityEngine;

/* ############################################################################## */

public static class Device
{
/* ENUM */

	public enum Performance
	{
		Low = 0,
		Medium = 1,
		High = 2,
		Extreme = 3
	};

/* RESOLUTION */

	public static int RESOLUTION_WIDTH = 1500;
	public static int RESOLUTION_HEIGHT = 2668;

/* RATIOS */

	public static float ASPECT_RATIO_IPAD = 0.740f;
	public static float ASPECT_RATIO_IPHONE_4 = 0.66f;
	public static float ASPECT_RATIO_IPHONE_5 = 0.563f;

/* VARS */

	public static float scaleFactor;

	public static float width;
	public static float height;
	public static float aspectRatio;

	public static Performance performance;

/* PRIVATE VARS */

	static bool _initialized = false;

/* ############################################################################## */

	public static void Initialize()
	{
		if (!_initialized)
		{
			_initialized = true;

			SetProperties ();
		}
	}

/* ############################################################################## */

	public static bool IsAspectRatioBigger(float ratio)
	{
		bool flag = false;

		// Inclusive: a screen whose ratio equals the given one counts as bigger.
		if (aspectRatio >= ratio)
		{
			flag = true;
		}

		return flag;
	}

/* ############################################################################## */

	public static float GetFixedValue(float value)
	{		
		return value * scaleFactor;
	}

	public static float GetScaledValue(float value)
	{		
		// Dividing by scaleFactor turns pixels into reference units: 100 pixels at scale 0.5
		// become 200 units.
		return value / scaleFactor;
	}

	public static Vector2 GetScaledValue(Vector2 value)
	{		
		value.x = value.x / scaleFactor;
		value.y = value.y / scaleFactor;

		return value;
	}

/* ############################################################################## */

	public static bool IsHighDPI()
	{
		bool flag = false;

		// Screen.dpi is 0 where Unity cannot read it, which counts as not high.
		if (Screen.dpi > 330.0f)
		{
			flag = true;
		}

		return flag;
	}

/* ############################################################################## */
/* SET PROPERTIES */
/* ############################################################################## */

	static void SetProperties()
	{
		// On a 750 × 1334 screen this gives 0.5, so width becomes 1500, height 2668 and
		// aspectRatio about 0.562.
		scaleFactor = ((float)Screen.width / (float)RESOLUTION_WIDTH);

		width = Screen.width / scaleFactor;
		height = Screen.height / scaleFactor;
		aspectRatio = width / height;

		performance = GetPerformance();

		Debug.Log ("[Device] Scale Factor: " + scaleFactor + " | Width: " + width + " | Height: " + height + " | Aspect Ratio: " + aspectRatio + " | Performance: " + performance);
	}

/* ############################################################################## */
/* PRIVATE FUNCTIONS */
/* ############################################################################## */

	private static Performance GetPerformance()
	{
		// Every device is reported as High.
		return Performance.High;
	}
}
