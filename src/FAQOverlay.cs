/*
 * Shows a scrollable FAQ list that is rebuilt on every show. OnInitialize caches the ScrollRect
 * and sizes the view to the screen. OnShow spawns ten pooled items, stacks them by hand from the
 * top, and sets the content height to fit. OnHide despawns them and scrolls back to the top.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FAQOverlay : BaseOverlay {
  #region Public Attributes

  public RectTransform scrollView;
  public RectTransform content;

  public LabelButton backButton;

  #endregion

  #region Private Attributes

  private ScrollRect _scrollRect;
  private VerticalLayoutGroup _layoutGroup;

  private List<FAQItem> _items;

  #endregion

  #region Protected Methods

  protected override void OnInitialize() {
    _scrollRect = scrollView.GetComponent<ScrollRect>();
    _layoutGroup = content.GetComponentInChildren<VerticalLayoutGroup>();

    ScaleScrollView();
  }

  protected override void OnShow() {
    backButton.OnButtonClick += OnBackClick;

    CreateItems();
  }

  protected override void OnHide() {
    RemoveItems();

    backButton.OnButtonClick -= OnBackClick;

    // Scrolls back to the top, so the next show starts at the first item.
    _scrollRect.verticalNormalizedPosition = 1f;
  }

  #endregion

  #region Private Methods

  private void ScaleScrollView() {
    Vector2 sizeDelta = scrollView.sizeDelta;
    // For example, with Device.height 1920 and an anchored y of -100, the height is 1920 - 100 -
    // 250 = 1570, and the scrollbar then gets 1570 - 82 = 1488.
    sizeDelta.y = Device.height + scrollView.anchoredPosition.y - 250f;
    scrollView.sizeDelta = sizeDelta;

    Vector2 sizeDeltaDelta = _scrollRect.verticalScrollbar.GetComponent<RectTransform>().sizeDelta;
    sizeDeltaDelta.y = sizeDelta.y - 82f;
    _scrollRect.verticalScrollbar.GetComponent<RectTransform>().sizeDelta = sizeDeltaDelta;
  }

  private void CreateItems() {
    _items = new List<FAQItem>();

    // The first item sits 60 below the top of the content.
    float height = -60f;
    for (int iterator = 0; iterator < 10; ++iterator) {
      FAQItem item = ApplicationManager.instance.pool.Spawn("FAQ Item").GetComponent<FAQItem>();
      item.name = "FAQ Item";

      // Pooled items are reparented, and their scale and position are reset, because they keep
      // whatever transform they had before.
      item.rectTransform.SetParent(content);
      item.rectTransform.localScale = new Vector3(1f, 1f, 1f);
      item.rectTransform.localPosition = Vector3.zero;
      item.rectTransform.anchoredPosition = new Vector2(0f, height);

      item.Initialize(iterator);
      item.Show();

      // Each item moves the cursor down by its own height plus a 70 gap, rounded. An item 150 tall
      // moves the next item from -60 to -280.
      height -= Mathf.Round(item.rectTransform.sizeDelta.y + 70f);

      _items.Add(item);
    }

    height -= 120f;

    // After 120 of bottom padding the cursor is negative, so its negation is the positive content
    // height.
    content.sizeDelta = new Vector2(content.sizeDelta.x, -height);
  }

  private void RemoveItems() {
    foreach (FAQItem item in _items) {
      item.Remove();
    }

    _items.Clear();
  }

  #endregion

  #region Event Handling

  private void OnBackClick() {
    Hide();
  }

  #endregion
}
