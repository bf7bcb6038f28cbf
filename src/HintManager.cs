/*
 * Holds two static flags, reveal and resolve, that other code sets and reads. Both start false.
 * Initialize only marks the class initialized and changes neither flag.
 */
using Calvano.Util;
using UnityEngine;

public class HintManager
{
	private static bool _initialized;
	
	private static bool _isReveal;	
	private static bool _isResolve;	

	public static bool isReveal		{ get { return _isReveal; } }
	public static bool isResolve	{ get { return _isResolve; } }
	
	#region Initialization Methods ************************************************************************************
	public static void Initialize()
	{
		if (!_initialized)
		{
			SetProperties();
		}
	}

	#endregion

	#region Public Methods ********************************************************************************************
	/// <summary>
	/// Stores the value as given, with no check and no persistence, so it is lost when the app
	/// restarts.
	/// </summary>
	public static void SetReveal(bool value)
	{
		_isReveal = value;
	}

	public static void SetResolve(bool value)
	{
		_isResolve = value;
	}
	#endregion
	
	#region Private Methods *******************************************************************************************
	private static void SetProperties()
	{
		_initialized = true;
	}
	#endregion
}
