/*
 * Holds the puzzle scene's screens and moves its header and footer bars. Initialize fetches each
 * screen once from the screen manager into fields exposed through read-only properties. It then
 * shows the header, footer, tutorial and overlay with bar buttons off, clears the application
 * header and hides the application footer. ShowUI snaps both bars back to y 0. HideUI disables
 * their buttons, slides each bar out by its own height and hides it when the slide ends. EnableUI
 * and DisableUI only toggle the bar buttons.
 */
using UnityEngine;

using DG.Tweening;

public class PuzzleUI : BaseUI
{
    //--------------------------------------------------
    // Attributes
    //--------------------------------------------------
    private PuzzleHeaderScreen _header;
	private PuzzleFooterScreen _footer;
    private PuzzleHelpDialogOverlay _helpDialog;
    private PuzzlePauseOverlay _pause;
    private PuzzleReviveScreen _revive;
    private PuzzleTutorialScreen _tutorial;
    private PuzzleHintOverlay _hint;
    private PuzzleCompleteOverlay _complete;
    private PuzzlePrizeOverlay _prizeOverlay;
    private PuzzleOverlay _overlay;
    private PSNOverlay _psnOverlay;

    //--------------------------------------------------
    // Properties
    //--------------------------------------------------
    public PuzzleHeaderScreen header { get { return _header; } }
	public PuzzleFooterScreen footer { get { return _footer; } }
	public PuzzleHelpDialogOverlay helpDialog { get { return _helpDialog; } }
    public PuzzlePauseOverlay pause { get { return _pause; } }
    public PuzzleReviveScreen revive { get { return _revive; } }
    public PuzzleTutorialScreen tutorial { get { return _tutorial; } }
    public PuzzleHintOverlay hint { get { return _hint; } }
    public PuzzleCompleteOverlay complete { get { return _complete; } }
    public PuzzlePrizeOverlay prizeOverlay { get { return _prizeOverlay; } }
    public PuzzleOverlay overlay { get { return _overlay; } }
    public PSNOverlay psnOverlay { get { return _psnOverlay; } }

	//--------------------------------------------------
	// ShowUI
	//--------------------------------------------------
	public void ShowUI() 
	{
        _header.Show();
		// Reset to y 0 because HideUI leaves each bar at its slid-out position.
		_header.GetComponent<RectTransform>().SetY( 0.0f );

        _footer.Show();
        _footer.GetComponent<RectTransform>().SetY( 0.0f );
	}

	//--------------------------------------------------
	// HideUI
	//--------------------------------------------------
	public void HideUI( float duration, float delay = 0.0f ) 
	{
        // Buttons go off before the slide so nothing can be tapped during the exit. They stay off
        // until EnableUI is called.
        _header.DisableButtons();
		_footer.DisableButtons();

        RectTransform headerRect = _header.GetComponent<RectTransform>();
        float headerY = headerRect.GetY();
        float headerHeight = headerRect.GetRectHeight();
        // The header moves up by its own height. For example, y 0 with a height of 120 ends at y
        // 120.
        float headerEndY = headerY + headerHeight;
        Vector2 headerEndPos = new Vector2( headerRect.GetX(), headerEndY );

        RectTransform footerRect = _footer.GetComponent<RectTransform>();
        float footerY = footerRect.GetY();
        float footerHeight = footerRect.GetRectHeight();
        // The footer moves down by its own height. For example, y 0 with a height of 150 ends at y
        // -150.
        float footerEndY = footerY - footerHeight;
        Vector2 footerEndPos = new Vector2( footerRect.GetX(), footerEndY );

        // Each bar is hidden only when its slide completes. Both slides share the same duration
        // and delay, so they leave together.
        headerRect.DOAnchorPos( headerEndPos, duration ).SetDelay( delay ).SetEase( Ease.OutQuad ).OnComplete( () =>
        {
            _header.Hide();
        } );

        footerRect.DOAnchorPos( footerEndPos, duration ).SetDelay( delay ).SetEase( Ease.OutQuad ).OnComplete( () =>
        {
            _footer.Hide();
        } );
	}

    //--------------------------------------------------
    // EnableUI
    //--------------------------------------------------
    public void EnableUI() 
    {
        _header.EnableButtons();
        _footer.EnableButtons();
    }

    //--------------------------------------------------
    // DisableUI
    //--------------------------------------------------
    public void DisableUI() 
    {
        _header.DisableButtons();
        _footer.DisableButtons();
    }

	//----------------------------------------
	// Initialize
	//----------------------------------------
	protected override void Initialize() 
	{
		base.Initialize();

        // cache screens
        _header = screenManager.GetScreen<PuzzleHeaderScreen>();
        _footer = screenManager.GetScreen<PuzzleFooterScreen>();
        _helpDialog = screenManager.GetScreen<PuzzleHelpDialogOverlay>();
        _pause = screenManager.GetScreen<PuzzlePauseOverlay>();
        _revive = screenManager.GetScreen<PuzzleReviveScreen>();
        _tutorial = screenManager.GetScreen<PuzzleTutorialScreen>();
        _hint = screenManager.GetScreen<PuzzleHintOverlay>();
        _complete = screenManager.GetScreen<PuzzleCompleteOverlay>();
        _prizeOverlay = screenManager.GetScreen<PuzzlePrizeOverlay>();
        _overlay = screenManager.GetScreen<PuzzleOverlay>();
        _psnOverlay = screenManager.GetScreen<PSNOverlay>();

		// show initial screens
        _header.Show();
        _footer.Show();
        _tutorial.Show();
        _overlay.Show();

        DisableUI();

        // empty header and hide footer
        ApplicationManager.instance.ui.header.SetHeader( HeaderType.None, false, false );
		
		ApplicationManager.instance.ui.footer.SetVisible( false );
	}
}
