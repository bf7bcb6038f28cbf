/*
 * Keeps an orthonormal frame built from a normal and a tangent, together with a position and
 * scale, and caches the TRS matrix that maps local points into it. Initialize orthonormalizes the
 * axes, derives the rotation and rebuilds the matrix. Every property setter, as well as Scale,
 * Translate and Rotate, ends by rebuilding it too, so the Transform methods always read the cached
 * _matrix. The public axis fields are read again only when OrthoNormalize runs, and setting
 * rotation leaves them unchanged. Static factories build frames from quaternions, directions,
 * transforms, matrices or a camera.
 */
using UnityEngine;
using Malee.Hive.Util;

namespace Malee.Hive.Geom
{
	/*-----------------------------------------------------------------------
	 * Axis
	 * -----------------------------------------------------------------------
	 * Essentially a wrapper class for a TRS matrix initialized with an
	 * orthogonal representation of normal and tangent axis direction.
	 *---------------------------------------------------------------------*/

	public class Axis
	{
		public static readonly Axis forwardRight = new Axis(Vector3.forward, Vector3.right);
		public static readonly Axis rightForward = new Axis(Vector3.right, Vector3.forward);
		public static readonly Axis forwardUp = new Axis(Vector3.forward, Vector3.up);
		public static readonly Axis upRight = new Axis(Vector3.up, Vector3.right);
		
		/// <summary>
		/// Public and writable; edits reach rotation and matrix only after OrthoNormalize is
		/// called.
		/// </summary>
		public Vector3 normal, tangent, binormal;
		private Matrix4x4 _matrix;
		
		private Vector3 _scale, _position;
		private Quaternion _rotation;

		/// <summary>
		/// Scratch value for the float overloads; as a Vector3 struct it is copied when passed on,
		/// so each callee works on its own value.
		/// </summary>
		private static Vector3 temp = new Vector3();

		public Axis(Vector3 normal, Vector3 tangent)
			: this(normal, tangent, Vector3.zero, Vector3.one)
		{
		}

		public Axis(Vector3 normal, Vector3 tangent, Vector3 position)
			: this(normal, tangent, position, Vector3.one)
		{
		}

		public Axis(Vector3 normal, Vector3 tangent, Vector3 position, Vector3 scale)
		{
			Initialize(normal, tangent, position, scale);
		}

		/// <summary>
		/// Rows are read as axes and column lengths as scale, with position left at zero.
		/// </summary>
		public Axis(Matrix4x4 matrix)
		{
			// The given matrix is kept as is until a setter or mutator calls UpdateMatrix, which
			// replaces it with a TRS rebuild using a zero position.
			_matrix = matrix;
			this.normal = matrix.GetRow(0);
			this.tangent = matrix.GetRow(1);
			this.binormal = matrix.GetRow(2);
			this._scale = new Vector3(matrix.GetColumn(0).magnitude, matrix.GetColumn(1).magnitude, matrix.GetColumn(2).magnitude);
			
			_rotation = ToQuaternion();
		}

		public Matrix4x4 matrix {
			get {
				return _matrix;
			}
		}
		
		public Vector3 scale {
			get {
				return _scale;
			}
			set {
				_scale = value;
				UpdateMatrix();
			}
		}

		public Vector3 position {
			get {
				return _position;
			}
			set {
				_position = value;
				UpdateMatrix();
			}
		}

		public Quaternion rotation {
			get {
				return _rotation;
			}
			set {
				_rotation = value;
				UpdateMatrix();
			}
		}

		/// <summary>
		/// Transforms a euler angle related to this axis into world normal.
		/// With the tangent as 0 degrees. Note: normal.xz has a range -1..1
		/// </summary>
		/// <param name="angle">The angle in euler</param>
		/// <returns>Returns a world normal</returns>
		public Vector3 TransformDegree(float angle, float length = 1f)
		{
			return TransformRadian(angle * Mathf.Deg2Rad, length);
		}

		/// <summary>
		/// Builds the local point (sin, 0, cos)·length in the XZ plane and maps it through the full
		/// matrix, so position and scale apply. For example, angle 0 and length 2 give local (0, 0,
		/// 2), and angle π/2 gives (2, 0, 0).
		/// </summary>
		public Vector3 TransformRadian(float angle, float length = 1f)
		{
			float x = Mathf.Sin(angle) * length;
			float z = Mathf.Cos(angle) * length;
			return TransformPoint(x, 0, z);
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			temp.Set(x, y, z);
			return TransformPoint(temp);
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			return _matrix.MultiplyPoint(point);
		}

		/// <summary>
		/// MultiplyPoint3x4 skips the projective divide that MultiplyPoint does, which gives the
		/// same result for affine matrices such as those built by ToMatrix.
		/// </summary>
		public Vector3 TransformPoint3x4(float x, float y, float z)
		{
			temp.Set(x, y, z);
			return TransformPoint3x4(temp);
		}

		public Vector3 TransformPoint3x4(Vector3 point)
		{
			return _matrix.MultiplyPoint3x4(point);
		}

		public Vector3 TransformDirection(float x, float y, float z)
		{
			temp.Set(x, y, z);
			return TransformDirection(temp);
		}

		/// <summary>
		/// Applies rotation and scale only; position is ignored.
		/// </summary>
		public Vector3 TransformDirection(Vector3 direction)
		{
			return _matrix.MultiplyVector(direction);
		}

		/// <summary>
		/// Inverts the matrix on every call.
		/// </summary>
		public Vector3 InverseTransformPoint(Vector3 point)
		{
			return _matrix.inverse.MultiplyPoint(point);
		}
		
		public void Initialize(Vector3 normal, Vector3 tangent)
		{
			Initialize(normal, tangent, Vector3.zero, Vector3.one);
		}

		public void Initialize(Vector3 normal, Vector3 tangent, Vector3 position)
		{
			Initialize(normal, tangent, position, Vector3.one);
		}

		public void Initialize(Vector3 normal, Vector3 tangent, Vector3 position, Vector3 scale)
		{
			this.normal = normal;
			this.tangent = tangent;
			// Reset so that OrthoNormalize derives the binormal afresh from normal and tangent.
			this.binormal = Vector3.zero;
			this._scale = scale;
			this._position = position;
			
			OrthoNormalize();
		}

		public void Scale(float scale)
		{
			_scale *= scale;
			UpdateMatrix();
		}
		
		public void Scale(float x, float y, float z)
		{
			_scale.x *= x;
			_scale.y *= y;
			_scale.z *= z;
			UpdateMatrix();
		}

		public void Translate(Vector3 translation)
		{
			Translate(translation.x, translation.y, translation.z);
		}

		public void Translate(float x, float y, float z)
		{
			_position.x += x;
			_position.y += y;
			_position.z += z;
			UpdateMatrix();
		}

		public void Rotate(Vector3 eulerAngles)
		{
			Rotate(eulerAngles.x, eulerAngles.y, eulerAngles.z);
		}

		/// <summary>
		/// Adds the offsets to the Euler reading of the current rotation and rebuilds it, rather
		/// than composing quaternions; normal and tangent keep their old values.
		/// </summary>
		public void Rotate(float x, float y, float z)
		{
			Vector3 euler = _rotation.eulerAngles;
			_rotation = Quaternion.Euler(euler.x + x, euler.y + y, euler.z + z);
			UpdateMatrix();
		}

		public void OrthoNormalize()
		{
			// Normalizes normal, makes tangent unit length and orthogonal to it, and makes
			// binormal unit length and orthogonal to both.
			Vector3.OrthoNormalize(ref normal, ref tangent, ref binormal);
			
			// Since we are using a left-handed coordinate system, we must invert the binormal.
			binormal = -binormal;
			
			_rotation = ToQuaternion();
			UpdateMatrix();
		}

		public void UpdateMatrix()
		{
			_matrix = ToMatrix();
		}

		public Quaternion ToQuaternion()
		{
			// Maps local forward onto binormal and local up as close to normal as it allows, so
			// local Y follows normal.
			return Quaternion.LookRotation(binormal, normal);
		}

		public Matrix4x4 ToMatrix()
		{
			// Order is translate·rotate·scale: points are scaled, then rotated, then moved.
			return Matrix4x4.TRS(_position, _rotation, _scale);
		}

		public void Draw()
		{
			Draw(_position);
		}

		public void Draw(Vector3 from)
		{
			DrawUtil.Axis3D(from, this, 1);
		}

		public void Draw(Vector3 from, float size)
		{
			DrawUtil.Axis3D(from, this, size);
		}

		public Vector3 Raycast(Ray ray)
		{
			// Intersects the ray with the plane through position perpendicular to normal; when the
			// ray misses or points away, its origin is returned.
			Plane plane = new Plane(this.normal, this.position);
			float dist;
			if (plane.Raycast(ray, out dist)) {
				return ray.GetPoint(dist);
			}
			return ray.GetPoint(0);
		}

		public Axis Clone()
		{
			// Rotation is re-derived from normal and tangent, so a rotation set only through the
			// rotation property is not carried over.
			return new Axis(normal, tangent, _position, _scale);
		}

		public static Axis FromQuaternion(Quaternion quaternion)
		{
			return FromQuaternion(quaternion, Vector3.up, Vector3.right);
		}

		public static Axis FromQuaternion(Quaternion quaternion, Vector3 up)
		{
			return FromQuaternion(quaternion, up, Vector3.right);
		}

		public static Axis FromQuaternion(Quaternion quaternion, Vector3 up, Vector3 right)
		{
			// Rotates the given up and right into the new frame's normal and tangent.
			return new Axis(quaternion * up, quaternion * right);
		}

		public static Axis FromDirection(Vector3 normal)
		{
			return FromDirection(normal, Vector3.right);
		}

		public static Axis FromDirection(Vector3 up, Vector3 right)
		{
			// Tangent is right × up; for up = Vector3.up and right = Vector3.right that is (0, 0,
			// 1).
			return new Axis(up, Vector3.Cross(right, up));
		}

		public static Axis FromTransform(Transform transform)
		{
			// Uses localScale and a zero position; FromGlobalTransform differs only in taking the
			// world position.
			return new Axis(transform.up, transform.right, Vector3.zero, transform.localScale);
		}

		public static Axis FromGlobalTransform(Transform transform)
		{
			return new Axis(transform.up, transform.right, transform.position, transform.localScale);
		}

		public static Axis FromMatrix(Matrix4x4 matrix)
		{
			return new Axis(matrix);
		}

		public static Axis Screen(bool up)
		{
			return Screen(CameraUtil.GetAny(), up);
		}

		public static Axis Screen(Camera camera, bool up)
		{
			// Unity's object bool test fails for a null or destroyed camera, which gives the
			// fallback frame with normal up and tangent right.
			if (camera) {
				// The normal faces back toward the camera, and the tangent is the camera's right.
				return up ? new Axis(-camera.transform.forward, camera.transform.right) :
					new Axis(-camera.transform.forward, camera.transform.right);
			}
			return new Axis(Vector3.up, Vector3.right);
		}

		public override string ToString()
		{
			return "Axis (" + normal.x + "," + normal.y + "," + normal.z + ") - (" + tangent.x + "," + tangent.y + "," + tangent.z + ")";
		}
	}
}
