/*
 * Holds two dialogue bubbles and routes each line to one of them. A pointer press on the overlay
 * asks DialogueManager to skip.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DialogueOverlay : BaseOverlay, IPointerDownHandler {
  #region Public Attributes

  public DialogueItem drakeDialogue;
  public DialogueItem sullyDialogue;

  #endregion

  #region Event Handling

  /// <summary>
  /// Unity's event system calls this only when the overlay's own graphics receive the raycast.
  /// </summary>
  public void OnPointerDown(PointerEventData eventData) {
    DialogueManager.instance.Skip();
  }

  #endregion

  #region Public Methods

  public DialogueItem ShowDialogue(DialogueData data) {
    // The Nate type goes to drakeDialogue and every other type goes to sullyDialogue. The chosen
    // item is returned so the caller can animate it out later.
    if (data.type == DialogueManager.DialogueType.Nate) {
      drakeDialogue.AnimateIn(data.text);

      return drakeDialogue;
    } else {
      sullyDialogue.AnimateIn(data.text);

      return sullyDialogue;
    }
  }

  #endregion

  #region Protected Methods

  protected override void OnInitialize() {
    drakeDialogue.Initialize();
    sullyDialogue.Initialize();
  }

  protected override void OnShow() {
    // Both bubbles start hidden on each show, so no earlier line lingers.
    drakeDialogue.Hide();
    sullyDialogue.Hide();
  }

  protected override void OnHide() {}

  #endregion
}
