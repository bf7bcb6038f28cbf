/*
 * Turns the primary mouse button, which Unity also drives from single touches, into began, moved
 * and ended callbacks in Device reference units. Update polls input each frame through CheckTouch.
 * A press counts only when CanTouch accepts its position, and only a counted press produces moved
 * and ended events. On release, the ended callback reports the normalized direction from the start
 * point and whether the total distance exceeded swipeDistanceNeeded.
 */
using System;

using UnityEngine;

/* ############################################################################## */

namespace Calvano.UI
{
	public class TouchUIGesture : MonoBehaviour
	{
	/* PROPERTIES */

		public float swipeDistance = 0.75f;
		/// <summary>
		/// Compared with the start-to-release distance in reference units; at 200, a 300-unit drag
		/// counts as a swipe and a 150-unit drag does not.
		/// </summary>
		public float swipeDistanceNeeded = 200.0f;

		bool _canMove;
		bool _sliding;
		float _swipeMinDistance;

		bool _isTouchDown;
		bool _isValidTouch;

		Vector2 _startPosition;
		Vector2 _prevPosition;
		Vector2 _swipeLength;

	/* GETTER/SETTER */

		public Vector2 swipeLength
		{
			get{ return _swipeLength; }
		}

	/* CALLBACKS */

		public Action<Vector2> OnTouchBegan;

		public Action<Vector2, Vector2> OnTouchMoved;

		public Action<Vector2, Vector2, bool> OnTouchEnded;

	/* ############################################################################## */
	/* MONO */
	/* ############################################################################## */

		void Awake()
		{
			SetProperties ();
		}

		void Update()
		{
			CheckTouch ();
		}

	/* ############################################################################## */
	/* TOUCH FUNCTIONS */
	/* ############################################################################## */

		public void EnableTouch()
		{
			_canMove = true;
		}

		public void DisableTouch()
		{
			_canMove = false;
		}

		/// <summary>
		/// Override to reject presses by their scaled position; the base accepts every press.
		/// </summary>
		protected virtual bool CanTouch(Vector2 pos)
		{
			return true;
		}

	/* ############################################################################## */
	/* SET PROPERTIES */
	/* ############################################################################## */

		void SetProperties()
		{
			_canMove = true;
			_sliding = false;

			_isTouchDown = false;
			_isValidTouch = false;

			_prevPosition = Vector2.zero;
			_swipeLength = Vector2.zero;
		}

	/* ############################################################################## */
	/* CHECK TOUCH */
	/* ############################################################################## */

		void CheckTouch()
		{
			if (!_canMove)
			{
				return;
			}

			Vector3 touchPos = Input.mousePosition;

			Vector2 _curPos = new Vector2();
			_curPos.x = touchPos.x;
			_curPos.y = touchPos.y;

			Vector2 deltaPos = _curPos - _prevPosition;
			// The previous position is updated every frame, pressed or not, so the first moved
			// delta is measured from the last frame rather than from an old release point.
			_prevPosition = _curPos;

			Vector2 pos = Device.GetScaledValue(_curPos);

			if (Input.GetMouseButtonDown(0))
			{
				if (CanTouch(pos))
				{
					_isTouchDown = true;
					_isValidTouch = true;

					TouchBegan (pos);
				}
			}
			else if (Input.GetMouseButtonUp(0) && _isValidTouch)
			{			
				_isTouchDown = false;

				TouchEnded (pos);
			}

			if (_isTouchDown && deltaPos != Vector2.zero && _isValidTouch)
			{
				// The delta is multiplied by swipeDistance / scaleFactor; with 0.75 and a scale of
				// 0.5 that is 1.5, so a 10-pixel move reports 15.
				TouchMoved (deltaPos * Device.GetScaledValue(swipeDistance), pos);
			}
		}

	/* ############################################################################## */
	/* TOUCH FUNCTIONS */
	/* ############################################################################## */

		void TouchBegan(Vector2 pos)
		{
			_startPosition = pos;
			_sliding = false;
			_swipeLength = Vector2.zero;

			if (OnTouchBegan != null)
			{
				OnTouchBegan (_startPosition);
			}
		}

		void TouchMoved(Vector2 delta, Vector2 pos)
		{	

			float x = delta.x;
			float y = delta.y;
			float absX = Mathf.Abs(x);
			float absY = Mathf.Abs(y);

			_swipeLength = pos - _startPosition;

			if (OnTouchMoved != null)
			{
				OnTouchMoved (pos, delta);
			}
		}

		void TouchEnded(Vector2 pos)
		{		
			bool flag = false;

			_swipeLength = pos - _startPosition;

			if (Mathf.Abs (_swipeLength.magnitude) > swipeDistanceNeeded)
			{
				flag = true;
			}

			if (OnTouchEnded != null)
			{
				// A drag from (0,0) to (300,0) passes (1,0) as the direction and, with a threshold
				// of 200, true.
				OnTouchEnded (pos, _swipeLength.normalized, flag);
			}

			_canMove = true;

			_isValidTouch = false;
		}
	}
}
