using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The chapter map: one ChapterItem per chapter, paged sideways. A chapter opens on its level map
/// once all its map pieces are owned; missing pieces can be bought with coins.
/// </summary>
public class ChapterSelectScreen : BaseScreen
{
	public RectTransform content;
	public Text chapterLabel;
	public Text costLabel;

	private List<Chapter> _chapters;
	private List<ChapterItem> _items;
	private int _page;

	protected override void OnShow()
	{
		FooterScreen footer = ApplicationManager.instance.ui.footer;

		ApplicationManager.instance.ui.header.SetHeader(HeaderType.Keys | HeaderType.Coins | HeaderType.Settings, true);
		footer.SetVisible(true);
		footer.Enable();
		// Also reached from the home screen, so the maps tab is marked here rather than by the tab.
		footer.DefaultIcons();
		footer.mapsImage.color = footer.selectedIconColor;
		footer.mapTabSelected.Show();

		// Items live as long as the screen, so a piece bought here flies in on its item.
		if (_items == null)
		{
			CreateItems();
		}

		_page = Mathf.Max(0, _chapters.FindIndex(t => t.index == User.Instance.chapterSelected));

		for (int i = 0; i < _items.Count; i++)
		{
			_items[i].UpdateState(User.Instance.GetChapterState(_chapters[i]), _chapters[i].index == User.Instance.chapterSelected);
		}

		ShowPage(_page, false);

		ApplicationManager.instance.analyticsManager.LogScreen("Chapter Select");

		if (!MainManager.instance.mainUI.uiMusic.IsPlaying)
		{
			MainManager.instance.mainUI.uiMusic.Play();
		}
	}

	private void CreateItems()
	{
		_chapters = LocalData.Chapters.Values.Where(t => !t.IsTutorial).OrderBy(t => t.index).ToList();
		_items = new List<ChapterItem>();

		for (int i = 0; i < _chapters.Count; i++)
		{
			ChapterItem item = MainManager.instance.pool.Spawn("Chapter Item").GetComponent<ChapterItem>();
			item.name = "Chapter Item";
			item.rectTransform.SetParent(content, false);
			item.rectTransform.localScale = Vector3.one;
			// One page per chapter, a device width apart.
			item.rectTransform.anchoredPosition = new Vector2(i * Device.width, 0);
			item.onArtifactPress.AddListener(OnArtifactPress);
			item.Show();

			_items.Add(item);
		}
	}

	private void ShowPage(int page, bool animate)
	{
		_page = page;

		Vector2 target = new Vector2(-_page * Device.width, content.anchoredPosition.y);
		DOTween.Kill(content);
		if (animate)
		{
			content.DOAnchorPos(target, 0.35f).SetEase(Ease.OutCubic);
		}
		else
		{
			content.anchoredPosition = target;
		}

		UpdateLabels();
	}

	/// <summary>
	/// The cost label shows what the missing pieces cost and stays empty once the chapter is
	/// unlocked or while it is not available yet.
	/// </summary>
	private void UpdateLabels()
	{
		if (_chapters.Count == 0)
		{
			return;
		}

		Chapter chapter = _chapters[_page];
		ChapterState state = User.Instance.GetChapterState(chapter);

		chapterLabel.text = Lingo.localization.Get("chapter_title_0" + chapter.index);
		costLabel.text = chapter.available && !state.IsUnlocked ? chapter.GetCost(chapter.PieceCount - state.PieceCount).ToString() : string.Empty;
	}

	private void BuyMissingPieces(Chapter chapter, ChapterState state)
	{
		int cost = chapter.GetCost(chapter.PieceCount - state.PieceCount);

		if (User.Instance.UseCoins(cost))
		{
			foreach (MapPiece piece in chapter.pieces)
			{
				if (!state.HasMapPiece(piece.index))
				{
					state.UnlockMapPiece(piece);
					ApplicationManager.instance.analyticsManager.LogMapPiecePurchase(chapter.index, piece.index);
				}
			}
			User.Save();

			ApplicationManager.instance.analyticsManager.LogMapUnlocked(chapter.index.ToString());
			ApplicationManager.instance.ui.header.UpdateStats(true);

			// As the current chapter, the item flies the bought pieces in.
			_items[_page].UpdateState(state, true);
			UpdateLabels();
		}
		else
		{
			ApplicationManager.instance.ui.header.coinsLabel.DOColor(ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutCubic);
			ApplicationManager.instance.ui.header.coinsIcon.DOColor(ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutCubic);
		}
	}

	public void OnNextClick()
	{
		if (_page < _chapters.Count - 1)
		{
			ShowPage(_page + 1, true);
		}
	}

	public void OnPreviousClick()
	{
		if (_page > 0)
		{
			ShowPage(_page - 1, true);
		}
	}

	/// <summary>
	/// Opens the shown chapter's level map (in the FTUE, its first level), or buys its missing pieces
	/// first. Chapters that are not available yet do nothing.
	/// </summary>
	public void OnSelectClick()
	{
		Chapter chapter = _chapters[_page];
		ChapterState state = User.Instance.GetChapterState(chapter);

		if (!chapter.available)
		{
			return;
		}

		if (!state.IsUnlocked)
		{
			BuyMissingPieces(chapter, state);
			return;
		}

		User.Instance.chapterSelected = chapter.index;
		User.Save();

		// During the FTUE the chapter's first level starts at once; the map replays it afterwards and moves on by itself.
		if (User.Instance.ftue)
		{
			LevelManager.SetCurrentLevel(chapter.GetLevel(0));
			ApplicationManager.instance.GotoScene(ApplicationGlobals.SceneType.Puzzle);
			ApplicationManager.instance.ui.header.SetHeader(HeaderType.None);
			ApplicationManager.instance.ui.footer.SetVisible(false);
			return;
		}

		_screenManager.Show<LevelSelectScreen>();
	}

	private void OnArtifactPress(ChapterItem item)
	{
		ChapterArtifactOverlay overlay = MainManager.instance.mainUI.prizeOverlay;
		overlay.Show(overlay.GetArtifact(item.state.chapter), null);
	}
}
