/*
 * Horizontal page swiper that drags a container RectTransform with the pointer and snaps it to a
 * page. Pages sit sizeInterval units apart, each at x = -(pageIndex * sizeInterval). CheckTouch
 * polls the mouse each frame, and a drag becomes a slide only once it passes swipeDistanceNeeded
 * mostly sideways; after that, moves shift the container directly. Release, SetPage, NextPage and
 * PreviousPage all go through UpdateContainerPosition, which blocks input while the DOTween
 * animation runs and reports the outcome through OnPageUpdated. While the container moves, Update
 * sends its x position through OnPageMoved every frame.
 */
using System;

using UnityEngine;
using DG.Tweening;

/* ############################################################################## */

namespace Calvano.UI
{
	public class TouchUIPages : MonoBehaviour
	{
	/* PROPERTIES */

		public int itemsCount = 3;

		public float sizeInterval = 1500.0f;

		/// <summary>
		/// Fraction of sizeInterval that a release must travel to change page; 0.15 of 1500 gives
		/// 225 units.
		/// </summary>
		public float swipeMinRatio = 0.15f;
		public float swipeDistance = 0.75f;
		public float swipeDistanceNeeded = 50.0f;

		bool _isEnabled;
		bool _canMove;
		bool _sliding;

		int _pageIndex;

		/// <summary>
		/// Derived from sizeInterval and swipeMinRatio only in SetProperties and Refresh, so
		/// changing either at runtime needs a Refresh call.
		/// </summary>
		float _swipeMinDistance;

		bool _isTouchDown;
		bool _isValidTouch;

		bool _isMoving;

		Vector2 _startPosition;
		Vector2 _prevPosition;
		Vector2 _swipeLength;

		/// <summary>
		/// Area, in reference units with a top-left origin, where a press may begin a touch;
		/// defaults to the full Device screen.
		/// </summary>
		Rect _touchRect;

	/* COMPONENTS */

		public RectTransform container;

	/* GETTER/SETTER */

		public int pageIndex
		{
			get { return _pageIndex; }
		}

		public bool isMoving
		{
			get { return _isMoving; }
		}

		public bool sliding
		{
			get { return _sliding; }
		}

	/* CALLBACKS */

		public Action OnSwipeStarted;
		public Action OnSwipeInvalid;

		public Action<float, int> OnPageMoved;
		public Action<int, bool> OnPageUpdated;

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

			if (_isEnabled && _isMoving)
			{
				if (OnPageMoved != null)
				{
					OnPageMoved (container.anchoredPosition.x, _pageIndex);
				}
			}
		}

	/* ############################################################################## */
	/* TOUCH FUNCTIONS */
	/* ############################################################################## */

		public void Refresh()
		{
			_swipeMinDistance = sizeInterval * swipeMinRatio;
		}

		/// <summary>
		/// The index is stored as given and the container animates to -(index * sizeInterval), for
		/// example -3000 for index 2 with the default spacing.
		/// </summary>
		public void SetPage(int index, float duration = 0.25f)
		{
			_pageIndex = index;

			UpdateContainerPosition (duration);
		}

		public void NextPage(float duration = 0.25f)
		{			
			if (HasNextPage())
			{
				_pageIndex += 1;
				UpdateContainerPosition (duration);
			}
		}

		public void PreviousPage(float duration = 0.25f)
		{
			if (HasPreviousPage())
			{
				_pageIndex -= 1;
				UpdateContainerPosition (duration);
			}
		}

		public bool HasNextPage()
		{
			return (_pageIndex < itemsCount - 1);
		}

		public bool HasPreviousPage()
		{
			return (_pageIndex > 0 && itemsCount > 1);
		}

	/* ############################################################################## */

		public void EnableTouch()
		{
			_isEnabled = true;
			_canMove = true;

			// A zero-size rect is treated as unset and replaced by the full screen; a rect set
			// through SetTouchRect is kept.
			if (_touchRect.width == 0.0f && _touchRect.height == 0.0f)
			{
				_touchRect = new Rect (0.0f, 0.0f, Device.width, Device.height);
			}
		}

		public void DisableTouch()
		{			
			_isEnabled = false;
			_canMove = false;
			_sliding = false;
			_isValidTouch = false;
			_isTouchDown = false;
		}

	/* ############################################################################## */

		public void SetTouchRect(Rect rect)
		{
			_touchRect = rect;
		}

	/* ############################################################################## */
	/* SET PROPERTIES */
	/* ############################################################################## */

		void SetProperties()
		{
			_isEnabled = true;
			_canMove = true;
			_sliding = false;

			_pageIndex = 0;

			_swipeMinDistance = sizeInterval * swipeMinRatio;

			_isTouchDown = false;
			_isValidTouch = false;

			_isMoving = false;

			_prevPosition = Vector2.zero;
			_swipeLength = Vector2.zero;

			_touchRect = new Rect(0.0f, 0.0f, Device.width, Device.height);

			if (container == null)
			{
				container = GetComponent<RectTransform> ();
			}
		}

	/* ############################################################################## */
	/* CHECK TOUCH */
	/* ############################################################################## */

		void CheckTouch()
		{
			if (!_canMove || !_isEnabled)
			{
				return;
			}

			Vector3 touchPos = Input.mousePosition;

			Vector2 _curPos = new Vector2();
			_curPos.x = touchPos.x;
			_curPos.y = touchPos.y;

			Vector2 deltaPos = _curPos - _prevPosition;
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
				TouchMoved (deltaPos * Device.GetScaledValue(swipeDistance), pos);
			}
		}

		bool CanTouch(Vector2 pos)
		{			
			// Mouse y grows upward, so it is flipped to match the rect's top-down y before the
			// test.
			pos.y = Device.height - pos.y;

			return _touchRect.Contains(pos);
		}

	/* ############################################################################## */
	/* TOUCH FUNCTIONS */
	/* ############################################################################## */

		void TouchBegan(Vector2 pos)
		{
			_startPosition = pos;
			_sliding = false;
			_swipeLength = Vector2.zero;
		}

		void TouchMoved(Vector2 delta, Vector2 pos)
		{
			_isMoving = _sliding;

			float x = delta.x;
			float y = delta.y;
			float absX = Mathf.Abs(x);
			float absY = Mathf.Abs(y);

			if (!_sliding)
			{
				_swipeLength = pos - _startPosition;

				// With a positive threshold, the drag must exceed it in total length and then be
				// more horizontal than vertical; a more vertical drag cancels the touch and raises
				// OnSwipeInvalid. A zero or negative threshold checks only the horizontal length,
				// so any sideways movement starts a slide.
				if (swipeDistanceNeeded > 0)
				{
					if (_swipeLength.magnitude > swipeDistanceNeeded)
					{
						float lengthX = Mathf.Abs(_swipeLength.x);
						float lengthY = Mathf.Abs(_swipeLength.y);

						if (lengthX > lengthY)
						{
							_sliding = true;

							if (OnSwipeStarted != null)
							{
								OnSwipeStarted ();
							}
						}
						else
						{
							_isTouchDown = false;
							_isValidTouch = false;

							if (OnSwipeInvalid != null)
							{
								OnSwipeInvalid ();
							}
						}
					}
				}
				else
				{
					if (Mathf.Abs(_swipeLength.x) > swipeDistanceNeeded)
					{
						_sliding = true;

						if (OnSwipeStarted != null)
						{
							OnSwipeStarted ();
						}
					}
				}
			}
			else
			{
				// Dragging past the first or last page moves the container at a third of the
				// pointer's speed, so a -30 step beyond the last page shifts it by -10.
				if (_pageIndex == itemsCount - 1 && x < 0 && container.anchoredPosition.x < -(_pageIndex * sizeInterval))
				{
					MoveContainer (x / 3.0f);
				}
				else if (_pageIndex == 0 && x > 0 && container.anchoredPosition.x > -(_pageIndex * sizeInterval))
				{
					MoveContainer (x / 3.0f);
				}
				else
				{
					MoveContainer (x);
				}				
			}
		}

		void TouchEnded(Vector2 pos)
		{						
			if (_sliding)
			{
				float x = pos.x - _startPosition.x;

				bool changedPage = false;

				// The release distance picks the page: on page 1 with a minimum of 225, ending 300
				// units left of the start moves to page 2, while ending 100 units left returns to
				// page 1 with changedPage false.
				if (x < -_swipeMinDistance)
				{
					if (_pageIndex < itemsCount - 1)
					{
						_pageIndex += 1;
						changedPage = true;
					}
				}
				else if (x > _swipeMinDistance)
				{				
					if (_pageIndex > 0)
					{
						_pageIndex -= 1;
						changedPage = true;
					}
				}

				UpdateContainerPosition (0.25f, changedPage);
			}
			else
			{
				// No slide happened, so no snap animation will re-enable input; it is turned back
				// on here.
				_canMove = true;
			}

			_isValidTouch = false;
		}

	/* ############################################################################## */

		void MoveContainer(float distance)
		{
			Vector2 pos = container.anchoredPosition;
			pos.x += distance;
			container.anchoredPosition = pos;
		}

		void UpdateContainerPosition(float duration = 0.25f, bool changedPage = true)
		{
			// Input stays blocked until UpdateContainerPositionComplete, so a press during the
			// snap is ignored.
			_canMove = false;
			_isTouchDown = false;
			_isValidTouch = false;
			_isMoving = true;

			Vector2 pos = container.anchoredPosition;
			pos.x = -(_pageIndex * sizeInterval);

			if (duration > 0)
			{
				container
					.DOAnchorPos (pos, duration)
					.SetEase (Ease.OutCubic)
					.SetUpdate(UpdateType.Normal, true)
					.OnComplete (() =>
						{
							UpdateContainerPositionComplete (changedPage);
						});
			}
			else
			{
				container.anchoredPosition = pos;

				UpdateContainerPositionComplete (changedPage);
			}
		}

		void UpdateContainerPositionComplete(bool changedPage = true)
		{
			_isMoving = false;

			// Input comes back only if DisableTouch was not called while the container was moving.
			if (_isEnabled)
			{
				_canMove = true;
			}

			if (OnPageUpdated != null)
			{
				OnPageUpdated (_pageIndex, changedPage);
			}
		}
	}
}
