/*
 * Provides a developer panel of buttons that change saved player data and loading settings. OnShow
 * wires each button's click handler, hides the server button, resets button colours and shows
 * LocalData.chapterDataResult. OnHide unwires the same handlers and enables the footer. The
 * unlock, reset-levels and reset-tutorial actions end in GoToHome, which tears down this overlay
 * and the menu UI and shows the home screen. The keys and toggle actions keep the panel open.
 * Player state goes through User.Instance and User.Save, while the server choice is stored in
 * PlayerPrefs under "serverToUse".
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugOverlay : BaseOverlay {
  #region Public Attributes

  public Text infoLabel;

  public LabelButton keysButton;
  public LabelButton unlockLevelsButton;
  public LabelButton resetLevelsButton;
  public LabelButton resetTutorialButton;
  public LabelButton loadChaptersLocationButton;
  public LabelButton serverToUseButton;
  public IconButton backButton;

  #endregion

  #region Protected Methods

  protected override void OnShow() {
    keysButton.OnButtonClick += OnKeysClick;
    unlockLevelsButton.OnButtonClick += OnUnlockLevelsClick;
    resetLevelsButton.OnButtonClick += OnResetLevelsClick;
    resetTutorialButton.OnButtonClick += OnResetTutorialClick;
    loadChaptersLocationButton.OnButtonClick += OnLoadChaptersLocationClick;
    serverToUseButton.OnButtonClick += OnServerToUseClick;
    backButton.OnButtonClick += OnBackClick;

    // The button is hidden on every show even though its handler was attached above, and
    // FixButtonColors still colours it.
    serverToUseButton.Hide();

    // Every show resets all six label buttons to their up colours, whatever state they were left
    // in.
    FixButtonColors();
    UpdateInfo();
  }

  protected override void OnHide() {
    keysButton.OnButtonClick -= OnKeysClick;
    unlockLevelsButton.OnButtonClick -= OnUnlockLevelsClick;
    resetLevelsButton.OnButtonClick -= OnResetLevelsClick;
    resetTutorialButton.OnButtonClick -= OnResetTutorialClick;
    loadChaptersLocationButton.OnButtonClick -= OnLoadChaptersLocationClick;
    serverToUseButton.OnButtonClick -= OnServerToUseClick;
    backButton.OnButtonClick -= OnBackClick;

    // The footer is enabled on every hide, including the hide that GoToHome triggers.
    ApplicationManager.instance.ui.footer.Enable();
  }

  #endregion

  #region Private Methods

  private void UpdateInfo() {
    // Only the server label is refreshed on show. The chapter-location label is set only by
    // UpdateChapterLocationButton, which runs after a toggle click.
    infoLabel.text = LocalData.chapterDataResult;

    UpdateServerToUseButton();
  }

  private void GoToHome() {
    // This overlay hides first, then the main menu and footer screens are hidden and the footer
    // icons reset. After that the home screen is shown through MainManager's screen manager, not
    // ApplicationManager's.
    Hide();

    ApplicationManager.instance.ui.mainMenu.Hide();
    ApplicationManager.instance.ui.footer.HideAllScreens();
    ApplicationManager.instance.ui.footer.DefaultIcons();

    MainManager.instance.mainUI.screenManager.Show<HomeScreen>();
  }

  private void OnKeysClick() {
    // The 10 keys are saved at once, and the panel stays open, so repeated clicks keep adding
    // keys.
    User.Instance.keys += 10;
    User.Save();
  }

  private void OnUnlockLevelsClick() {
    // The header stats update is called with false before the levels are unlocked.
    ApplicationManager.instance.ui.header.UpdateStats(false);
    UserUtil.UnlockAllLevelsExceptLast();
    GoToHome();
  }

  private void OnResetLevelsClick() {
    // Chapter states are cleared and saved before leaving, so the reset survives a restart.
    User.Instance.ClearChapterStates();
    User.Save();

    GoToHome();
  }

  private void OnResetTutorialClick() {
    TutorialManager.ResetTutorial();

    GoToHome();
  }

  private void OnLoadChaptersLocationClick() {
    // Flips the flag. Both branches save, so the new value is stored before the label is
    // refreshed.
    if (User.Instance.loadChaptersFromDev) {
      User.Instance.loadChaptersFromDev = false;
      User.Save();
    } else {
      User.Instance.loadChaptersFromDev = true;
      User.Save();
    }

    UpdateChapterLocationButton();
  }

  private void UpdateChapterLocationButton() {
    if (User.Instance.loadChaptersFromDev) {
      loadChaptersLocationButton.label.text = "LOAD CHAPTERS: DEV";
    } else {
      loadChaptersLocationButton.label.text = "LOAD CHAPTERS: PROD";
    }
  }

  private void OnServerToUseClick() {
    // GetInt returns 0 when the key has never been set, so an unset value counts as "not 1". The
    // toggle then only ever writes 0 or 1, and any other stored value becomes 1.
    int current = PlayerPrefs.GetInt("serverToUse");
    if (current == 1) {
      PlayerPrefs.SetInt("serverToUse", 0);
    } else {
      PlayerPrefs.SetInt("serverToUse", 1);
    }

    UpdateServerToUseButton();
  }

  private void UpdateServerToUseButton() {
    // A stored 1 shows the PROD label. Any other value, including a missing key, shows the SP-INT
    // label.
    if (PlayerPrefs.GetInt("serverToUse") == 1) {
      serverToUseButton.label.text = "PSN SERVER: PROD";
    } else {
      serverToUseButton.label.text = "PSN SERVER: SP-INT";
    }
  }

  private void OnBackClick() {
    this.Hide();

    // Returns to the main menu through ApplicationManager's screen manager.
    ApplicationManager.instance.ui.screenManager.ShowOverlay<MainMenuOverlay>();
  }

  private void FixButtonColors() {
    // Each label takes the border-up colour, not a colour of its own.
    keysButton.border.color = keysButton.colorBorderUp;
    keysButton.label.color = keysButton.colorBorderUp;
    keysButton.background.color = keysButton.colorBackgroundUp;

    unlockLevelsButton.border.color = unlockLevelsButton.colorBorderUp;
    unlockLevelsButton.label.color = unlockLevelsButton.colorBorderUp;
    unlockLevelsButton.background.color = unlockLevelsButton.colorBackgroundUp;

    resetLevelsButton.border.color = resetLevelsButton.colorBorderUp;
    resetLevelsButton.label.color = resetLevelsButton.colorBorderUp;
    resetLevelsButton.background.color = resetLevelsButton.colorBackgroundUp;

    resetTutorialButton.border.color = resetTutorialButton.colorBorderUp;
    resetTutorialButton.label.color = resetTutorialButton.colorBorderUp;
    resetTutorialButton.background.color = resetTutorialButton.colorBackgroundUp;

    loadChaptersLocationButton.border.color = loadChaptersLocationButton.colorBorderUp;
    loadChaptersLocationButton.label.color = loadChaptersLocationButton.colorBorderUp;
    loadChaptersLocationButton.background.color = loadChaptersLocationButton.colorBackgroundUp;

    serverToUseButton.border.color = serverToUseButton.colorBorderUp;
    serverToUseButton.label.color = serverToUseButton.colorBorderUp;
    serverToUseButton.background.color = serverToUseButton.colorBackgroundUp;
  }

  #endregion
}
