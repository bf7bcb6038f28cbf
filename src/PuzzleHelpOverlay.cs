using System.Collections.Generic;
using Calvano.UI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "How to play": pages through the help entry of every puzzle element. It is opened from the help
/// menu in the Main scene or from the pause menu in a puzzle, and Back brings that menu back.
/// </summary>
public class PuzzleHelpOverlay : BaseOverlay
{
	public Text titleLabel;
	public Text descriptionLabel;
	public Text pageLabel;
	public ResourceImage image;

	private List<HelpData> _pages;
	private int _page;

	protected override void OnShow()
	{
		_pages = new List<HelpData>();
		foreach (Level.TutorialType type in System.Enum.GetValues(typeof(Level.TutorialType)))
		{
			if (type != Level.TutorialType.None)
			{
				_pages.Add(TutorialManager.GetHelp(type));
			}
		}

		ShowPage(0);

		// Slides in from the right like the other settings pages; unscaled, since the pause menu
		// that opens it stops the puzzle.
		_rectTransform.SetX(2800f);
		_rectTransform.DOAnchorPos(Vector2.zero, 0.35f).SetUpdate(UpdateType.Normal, true);
	}

	protected override void OnHide()
	{
		image.UnloadImage();
	}

	private void ShowPage(int page)
	{
		_page = page;
		HelpData help = _pages[_page];

		titleLabel.text = help.title;
		descriptionLabel.text = help.description;
		pageLabel.text = (_page + 1) + " / " + _pages.Count;
		image.LoadImage("Help/" + help.image, ApplicationManager.instance);
	}

	private void AnimateOut()
	{
		Vector2 targetPos = new Vector2(2800f, _rectTransform.anchoredPosition.y);
		_rectTransform.DOAnchorPos(targetPos, 0.35f).SetUpdate(UpdateType.Normal, true).OnComplete(Hide);
	}

	public void OnNextClick()
	{
		if (_page < _pages.Count - 1)
		{
			ShowPage(_page + 1);
		}
	}

	public void OnPreviousClick()
	{
		if (_page > 0)
		{
			ShowPage(_page - 1);
		}
	}

	/// <summary>
	/// The pause menu stays in the puzzle's active screens while help is open, which tells the two
	/// openers apart.
	/// </summary>
	public void OnBackClick()
	{
		if (PuzzleManager.instance && PuzzleManager.instance.ui.screenManager.activeScreens.Contains(PuzzleManager.instance.puzzleUI.pause))
		{
			PuzzleManager.instance.puzzleUI.pause.AnimateInFromHelp();
		}
		else
		{
			ApplicationManager.instance.ui.mainMenu.AnimateInFromHelp();
		}

		AnimateOut();
	}
}
