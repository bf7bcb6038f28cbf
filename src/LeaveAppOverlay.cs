/*
 * Asks before leaving the app for the URL given to SetURL. Showing subscribes both buttons and
 * hides the header after recording its visibility. Hiding unsubscribes, restores that visibility
 * and enables the footer. The link button opens the URL and then hides; the back button or pausing
 * the app only hides.
 */
using UnityEngine;


public class LeaveAppOverlay : BaseOverlay {

	public IconButton linkButton;
	public IconButton backButton;

	private bool headerShow;

	private string _linkURL;

	private void OnApplicationPause (bool paused) {
		if (paused)
			Hide ();
	}

	public void SetURL (string input) {
		this._linkURL = input;
	}

	protected override void OnShow () {
		this.linkButton.OnButtonClick += new System.Action (this.OnLinkClick);
		this.backButton.OnButtonClick += new System.Action (this.OnBackClick);

		this.headerShow = ApplicationManager.instance.ui.header.gameObject.activeSelf;
		ApplicationManager.instance.ui.header.SetVisible (false);
	}

	protected override void OnHide () {
		this.linkButton.OnButtonClick -= new System.Action (this.OnLinkClick);
		this.backButton.OnButtonClick -= new System.Action (this.OnBackClick);

		ApplicationManager.instance.ui.header.SetVisible (this.headerShow);

		ApplicationManager.instance.ui.footer.Enable ();
	}

	private void OnLinkClick () {
		Application.OpenURL (this._linkURL);
		Hide ();
	}

	private void OnBackClick () {
		Hide ();
	}
}
