/*
 * Makes a pooled FAQ entry that fills placeholder text numbered from the given index and sizes
 * itself to fit the title, a 24-unit gap and the description.
 */
using UnityEngine;
using UnityEngine.UI;

public class FAQItem : BaseComponent {
  #region Private Attributes

  private int _data;

  #endregion

  #region Public Attributes

  public Text titleLabel;
  public Text descriptionLabel;

  #endregion

  #region Public Methods

  public void Initialize(int data) {
    _data = data;

    // The shown number is the index plus one, so index 0 shows 1.
    titleLabel.text = "FAQ Question hudehued hudehued ndehuden dehuden dehuden dehude ndehude dehuden  " + (_data + 1) + "?";

    descriptionLabel.text = "FAQ Description hudehude dehuedhude ndehude de swhusw nswhuswsw swhusw swhuws wsbsw wshusw " + (_data + 1);

    // The description sits 24 below the title's preferred height. For example, a title height of
    // 60 puts it at -84, and the item height becomes 60 + 24 + the description height.
    descriptionLabel.SetY(-(titleLabel.preferredHeight + 24f));

    rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, titleLabel.preferredHeight + 24f + descriptionLabel.preferredHeight);
  }

  public void Remove() {
    // The entry goes back to the pool rather than being destroyed, so the caller should drop its
    // reference.
    ApplicationManager.instance.pool.Despawn(transform);
  }

  #endregion

  #region Protected Methods

  protected override void OnShow() {}

  protected override void OnHide() {}

  #endregion
}
