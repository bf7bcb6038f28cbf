using System;
using UnityEngine;
using UnityEngine.Events;

namespace Malee.Hive.Components
{
	/*-----------------------------------------------------------------------
	 * VisibilityCallback
	 * -----------------------------------------------------------------------
	 * A mini class that can be attached to a gameobject to receive its
	 * render visibility events.
	 *---------------------------------------------------------------------*/

	public class VisibilityCallback : MonoBehaviour
	{
		public VisibilityEvent onVisibility = new VisibilityEvent();

		/// <summary>
		/// Mirrors the last renderer visibility message; stays false until the first one arrives.
		/// </summary>
		public bool isVisible { get; private set; }

		[Serializable] public class VisibilityEvent : UnityEvent<Boolean>
		{
		}

		/// <summary>
		/// Unity sends this only when a Renderer on the same GameObject starts being seen by any
		/// camera.
		/// </summary>
		private void OnBecameVisible()
		{
			isVisible = true;
			onVisibility.Invoke(true);
		}

		private void OnBecameInvisible()
		{
			isVisible = false;
			onVisibility.Invoke(false);
		}
	}
}
