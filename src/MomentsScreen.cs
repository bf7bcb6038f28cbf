/*
 * Shows the user's cards as a horizontal, swipeable row of pooled 3D card items and keeps a "page
 * / total" counter in sync. OnShow wires the page events and share button, resets the pager to the
 * first page, and builds the items. CreateItems fills the shared _items list that UpdatePage
 * indexes by page. OnHide unsubscribes and returns the items through Remove. Only the cards next
 * to the current page are kept visible.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using DG.Tweening;
using Calvano.UI;

public class MomentsScreen : BaseScreen
{
    public Text cardCounterLabel;
    public RectTransform cardContainer;

    public IconButton shareButton;

    /************************************************************************
	******************************* CLASS **********************************
	************************************************************************/

    TouchUIPages _touchUIPages;
    /// <summary>
    /// Holds only the cards that passed the state check, in card order, so a list index equals a
    /// page index.
    /// </summary>
    List<CardItem3D> _items;

    protected override void OnInitialize()
    {
        _touchUIPages = GetComponent<TouchUIPages>();
        // The touch area starts 220 units from the origin and is 472 units shorter than the
        // device, e.g. 1448 tall on a 1920-high device.
        _touchUIPages.SetTouchRect(new Rect(0, 220, Device.width, Device.height - 472));

        // On wider aspect ratios the share button moves up 240 units and shrinks to 80%.
        if (Device.IsAspectRatioBigger(Device.ASPECT_RATIO_IPAD))
        {
            Vector2 result = shareButton.rectTransform.anchoredPosition;
            result.y += 240;
            shareButton.rectTransform.anchoredPosition = result;
            shareButton.rectTransform.localScale *= 0.8f;
        }
    }

    protected override void OnShow()
    {
        // Each += adds another handler, so OnHide must remove it or page updates would fire twice
        // on the next show.
        _touchUIPages.OnPageUpdated += OnPageUpdate;
        _touchUIPages.SetPage(0, 0);
        _touchUIPages.EnableTouch();

        ApplicationManager.instance.ui.header.SetHeader(HeaderType.Back, false, false);
        shareButton.OnButtonClick += OnShareClick;

        shareButton.border.color = shareButton.colorBorderUp;
        shareButton.icon.color = shareButton.colorBorderUp;

        ApplicationManager.instance.ui.footer.SetVisible(false);

        CreateItems();
		ApplicationManager.instance.analyticsManager.LogScreen( "Moments" );
}

    protected override void OnHide()
    {
        _touchUIPages.OnPageUpdated -= OnPageUpdate;
        _touchUIPages.DisableTouch();
        shareButton.OnButtonClick -= OnShareClick;
        RemoveItems();

        ApplicationManager.instance.ui.footer.Enable();
    }

    /// <summary>
    /// Card keys run from "1" to Cards.Count, so index i looks up key i + 1.
    /// </summary>
    void CreateItems()
    {
        _items = new List<CardItem3D>();
        CardItem3D newCardItem;
        // j counts only the kept cards, so pages stay contiguous when cards are skipped.
        int j = 0;
        for (int i = 0; i < LocalData.Cards.Count; i++)
        {
            Card card = LocalData.Cards[(i + 1).ToString()];
            if (card != null)
            {
                CardState cardState = User.Instance.GetCardState(card);

                // Only cards whose state evaluates true get a page.
                if (cardState)
                {
                    newCardItem = MainManager.instance.pool.Spawn("Card Item 3D").GetComponent<CardItem3D>();
                    newCardItem.Initialize(card, Vector3.zero, false, false);
                    newCardItem.name = "Card Item 3D";
                    newCardItem.rectTransform.SetParent(cardContainer);
                    newCardItem.rectTransform.localScale = new Vector3(1, 1, 1);

                    if (Device.IsAspectRatioBigger(Device.ASPECT_RATIO_IPAD))
                    {
                        newCardItem.rectTransform.localScale *= 0.6f;
                    }

                    newCardItem.rectTransform.localPosition = Vector3.zero;
                    // Each page sits 1000 units further right, e.g. the third kept card is at x =
                    // 2000.
                    newCardItem.rectTransform.anchoredPosition = new Vector2(j * 1000, 20);
                    newCardItem.rectTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, 270));
                    _items.Add(newCardItem);
                    newCardItem.Hide();

                    j ++;
                }
            }
        }

        // The pager's page count is the number of kept cards, not the total number of cards.
        _touchUIPages.itemsCount = j;

        if (_items.Count > 0)
        {
            // All items start hidden, so the first one is shown here and UpdatePage(0) shows its
            // right neighbour and sets the label to "1 / n".
            _items[0].Show();
            UpdatePage(0);
        }
    }

    void RemoveItems()
    {
        if (_items != null && _items.Count > 0)
        {
            foreach (CardItem3D item in _items)
            {
                item.Remove();
            }

            _items.Clear();
        }
    }

    /// <summary>
    /// With 5 items and page 2, items 1 and 3 are shown and items 0 and 4 are hidden. Items further
    /// away keep whatever state they had.
    /// </summary>
    void UpdatePage(int pageIndex)
    {
        // Show and Hide neighbours items
        if (pageIndex > 0) _items[pageIndex - 1].Show();
        if (pageIndex < _items.Count - 1) _items[pageIndex + 1].Show();

        if (pageIndex > 1) _items[pageIndex - 2].Hide();
        if (pageIndex < _items.Count - 2 && _items.Count >= pageIndex + 1) _items[pageIndex + 2].Hide();

        cardCounterLabel.text = (pageIndex + 1).ToString() + " / " + _items.Count.ToString();
		ApplicationManager.instance.analyticsManager.LogMomentView( _items[pageIndex].data.name );
}

    void OnPageUpdate(int pageIndex, bool changedPage)
    {
        UpdatePage(pageIndex);
    }

	/************************* SHARE ***********/
    void OnShareClick()
    {
    }			
}
