using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The news feed tab. The feed is loaded once per visit of the Main scene and its items are kept;
/// later shows bring the same items back.
/// </summary>
public class NewsOverlay : BaseOverlay
{
	public const string LOADING_MESSAGE = "LOADING NEWS...";

	public RectTransform content;

	private List<NewsData> _news;
	private List<NewsItem> _items;
	private bool _loading;

	protected override void OnShow()
	{
		ApplicationManager.instance.ui.header.SetHeader(HeaderType.Keys | HeaderType.Coins | HeaderType.Settings, true);
		ApplicationManager.instance.ui.footer.SetVisible(true);
		ApplicationManager.instance.analyticsManager.LogScreen("News");

		if (_items == null)
		{
			// This message makes the loader shrink and follow this panel.
			_loading = true;
			ApplicationManager.instance.ui.loader.SetType(LoaderOverlay.LoaderType.Loader, LOADING_MESSAGE);
			MainManager.instance.OnNewsLoaded += OnNewsLoaded;
			MainManager.instance.LoadNews();
		}
		else
		{
			// NewsItem.Initialize keeps its data after the first call and only retries the image.
			for (int i = 0; i < _items.Count; i++)
			{
				_items[i].Initialize(_news[i], 1, _items.Count, i);
				_items[i].StartMove(1);
			}
		}
	}

	protected override void OnHide()
	{
		MainManager.instance.OnNewsLoaded -= OnNewsLoaded;

		// A feed still loading is dropped; the next show asks again.
		if (_loading)
		{
			_loading = false;
			ApplicationManager.instance.ui.loader.Hide();
		}

		if (_items != null)
		{
			foreach (NewsItem item in _items)
			{
				item.DisableClick();
				item.Hide();
			}
		}

		content.anchoredPosition = new Vector2(content.anchoredPosition.x, 0f);
	}

	private void OnNewsLoaded(List<NewsData> news)
	{
		MainManager.instance.OnNewsLoaded -= OnNewsLoaded;
		_loading = false;
		ApplicationManager.instance.ui.loader.Hide();

		_news = news;
		_items = new List<NewsItem>();
		for (int i = 0; i < news.Count; i++)
		{
			NewsItem item = MainManager.instance.pool.Spawn("NewsItem").GetComponent<NewsItem>();
			item.name = "NewsItem";
			item.rectTransform.SetParent(content);
			item.rectTransform.localScale = new Vector3(1, 1, 1);
			item.rectTransform.localPosition = Vector3.zero;

			item.SetMoveDirection(1);
			item.Initialize(news[i], 1, news.Count, i);
			item.StartMove(1);

			_items.Add(item);
		}

		StartCoroutine(LayoutItems());
	}

	/// <summary>
	/// Items size themselves a frame after Initialize, so they are stacked once all are done.
	/// </summary>
	private IEnumerator LayoutItems()
	{
		bool ready = false;
		while (!ready)
		{
			ready = true;
			foreach (NewsItem item in _items)
			{
				ready &= item.reformatted;
			}
			if (!ready)
			{
				yield return null;
			}
		}

		// Stacking starts 60 units below the top; each item adds its height plus a 40 unit gap.
		float y = -60f;
		foreach (NewsItem item in _items)
		{
			item.rectTransform.anchoredPosition = new Vector2(0f, y);
			y -= Mathf.Round(item.rectTransform.GetHeight() + 40f);
		}

		content.sizeDelta = new Vector2(content.sizeDelta.x, -y + 120f);
	}
}
