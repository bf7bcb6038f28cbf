/*
 * Builds a row of page-indicator images from a pool and gives the one at the current index the
 * selected color. Initialize spawns itemsCount items from the main or application pool, places
 * them itemsDistance apart and sizes the container to fit them. SetIndex recolors the items, and
 * Remove despawns them into the same pool. useMainPool must keep its value between Initialize and
 * Remove, since both pick the pool from it.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/* ############################################################################## */

namespace Calvano.UI
{
	public class TouchUIPaginator : MonoBehaviour
	{
	/* PROPERTIES */

		public int itemsCount = 5;

		public float itemsDistance = 80.0f;

		public Color32 colorItemNormal = ApplicationGlobals.COLOR_UI_BROWN_LIGHT;
		public Color32 colorItemSelected = ApplicationGlobals.COLOR_UI_YELLOW_LIGHT;

		public Transform basePrefab;
		public RectTransform container;
		public bool useMainPool;

		int _index;

		List<Image> _items;

	/* GETTER/SETTER */

		public int index
		{
			get { return _index; }
		}

	/* ############################################################################## */
	/* MONO */
	/* ############################################################################## */

		void Awake()
		{
			SetProperties ();
		}

	/* ############################################################################## */
	/* PUBLIC FUNCTIONS */
	/* ############################################################################## */

		public void Initialize()
		{
			CreateItems ();
			UpdateItems ();
		}

		public void Remove()
		{
			RemoveItems ();
		}

		public void SetIndex(int index)
		{
			_index = index;
			UpdateItems ();
		}

	/* ############################################################################## */
	/* SET PROPERTIES */
	/* ############################################################################## */

		void SetProperties()
		{
			_index = 0;
		}

	/* ############################################################################## */
	/* LOGIC */
	/* ############################################################################## */

		void CreateItems()
		{
			// A new list replaces the old one, so items from an earlier Initialize are only
			// despawned if Remove was called first.
			_items = new List<Image> ();

			float width = 0.0f;

			Image item;

			for (int i = 0; i < itemsCount; i++)
			{
				if (useMainPool)
				{
					item = MainManager.instance.pool.Spawn(basePrefab).GetComponent<Image>();
				}
				else
				{
					item = ApplicationManager.instance.pool.Spawn(basePrefab).GetComponent<Image>();
				}
				item.name = "Paginator Item";
				item.rectTransform.SetParent(container);
				item.rectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				item.rectTransform.localPosition = Vector3.zero;

				// Items sit at x = 0, 80, 160 and so on with the default spacing.
				item.rectTransform.anchoredPosition = new Vector2(itemsDistance * i, 0.0f);

				_items.Add (item);

				width += itemsDistance;
			}

			// Removes the spacing after the last item and adds one item's width: with 5 items 80
			// apart and 20 wide, 400 becomes 4 × 80 + 20 = 340.
			width -= itemsDistance - _items[0].rectTransform.GetWidth();

			container.sizeDelta = new Vector2(width, container.sizeDelta.y);
		}

		void RemoveItems()
		{
			if (_items != null)
			{
				foreach (Image item in _items) 
				{
					if (useMainPool)
					{
						MainManager.instance.pool.Despawn (item.transform);
					}
					else
					{
						ApplicationManager.instance.pool.Despawn (item.transform);
					}
				}
				_items.Clear ();
			}
		}

		void UpdateItems()
		{
			int index = 0;
			foreach (Image item in _items)
			{
				// Only the item whose position matches _index gets the selected color; an index
				// outside the list leaves every item in the normal color.
				if (index == _index)
				{
					item.SetColor (colorItemSelected);
				}
				else
				{
					item.SetColor (colorItemNormal);
				}

				index++;
			}
		}
	}
}
