/*
 * Asks whether to enable notifications. The panel slides in and PuzzleOverlay is shown and faded
 * in as a backdrop. OnShow subscribes the two buttons and OnHide unsubscribes them. Both answers
 * hide the panel and send SullyRewardChestScreen to level select. Only accept registers for
 * notifications first.
 */
using DG.Tweening;
using UnityEngine;

public class PushConfirmationOverlay : BaseOverlay {
    public LabelButton acceptButton;
    public LabelButton cancelButton;

    /************************************************************************
    ******************************* CLASS **********************************
    ************************************************************************/
    protected override void OnShow() {
         // The panel starts 2200 units below and slides to zero over 0.35 s after a 0.2 s delay.
         _rectTransform.SetY(-2200);
        _rectTransform.DOAnchorPos(Vector2.zero, 0.35f).SetEase(Ease.OutCubic).SetDelay(0.2f);
        acceptButton.OnButtonClick += OnAcceptClick;
        cancelButton.OnButtonClick += OnCancelClick;

        MainManager.instance.ui.screenManager.GetScreen<PuzzleOverlay>().Show();

        MainManager.instance.ui.screenManager.GetScreen<PuzzleOverlay>().FadeIn(0.35f, 0, 0.9f);
    }

    protected override void OnHide() {
        acceptButton.OnButtonClick -= OnAcceptClick;
        cancelButton.OnButtonClick -= OnCancelClick;

        // The backdrop fades out over 0.15 s, faster than the 0.35 s fade in.
        MainManager.instance.ui.screenManager.GetScreen<PuzzleOverlay>().FadeOut(0.15f, 0);
    }

    void OnAcceptClick() {
        Hide();
        NotificationManager.RegisterForNotifications();
        MainManager.instance.ui.screenManager.GetScreen<SullyRewardChestScreen>().GoToLevelSelect();
    }

    void OnCancelClick() {
        Hide();
        MainManager.instance.ui.screenManager.GetScreen<SullyRewardChestScreen>().GoToLevelSelect();
    }
}
