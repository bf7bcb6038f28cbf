/*
 * Captures a Transform's local position, rotation and scale once, and later writes those exact
 * values back.
 */
using UnityEngine;

namespace Malee.Hive.Objects
{
	/// <summary>
	/// A snapshot of a Transform's local pose that Restore writes back.
	/// </summary>
	public struct TransformReference
	{
		public readonly Transform transform;
		public readonly Vector3 localPosition;
		public readonly Quaternion localRotation;
		public readonly Vector3 localScale;

		/// <summary>
		/// Later changes to the transform are not seen; the pose is fixed here.
		/// </summary>
		public TransformReference(Transform transform)
		{
			this.transform = transform;
			this.localPosition = transform.localPosition;
			this.localRotation = transform.localRotation;
			this.localScale = transform.localScale;
		}

		/// <summary>
		/// Only local values are written, so after re-parenting the world pose differs.
		/// </summary>
		public void Restore()
		{
			transform.localPosition = localPosition;
			transform.localRotation = localRotation;
			transform.localScale = localScale;
		}
	}
}
