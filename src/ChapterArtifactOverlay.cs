/*
 * Presents a chapter's prize model full-screen: it clones the given prefab into a container, tints
 * the two starburst backgrounds to the prefab's colors, fills the labels and waits for close or
 * share. Show stores the close callback and creates the clone. OnShow hides the header and footer
 * and subscribes the button handlers; OnHide reverses both, destroys the clone and runs the
 * callback. Sharing passes the label texts and current background colors to the native share
 * coroutine and logs an analytics screen.
 */
using DG.Tweening;
using Malee.Hive.Linq;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChapterArtifactOverlay : BaseScreen
{
	public IconButton closeButton;
	public IconButton shareButton;
	public Sprite shareSpriteAndroid;

	public Text nameLabel;
	public Text typeLabel;
	public BackStarburstEffect starburst;
	public Transform prizeContainer;
	public PuzzlePrizeModel[] artifactPrefabs;

	public NativeShare nativeShare;

	public SoundClip showSound;

	[SerializeField]
	private ModelWobble prizeWobble;

	private PuzzlePrizeModel current;
	private UnityAction onClose;


	public override void Initialize()
	{
		base.Initialize();

		// The share icon is swapped to the Android sprite, resized to its native size and nudged
		// by a fixed offset.
		shareButton.icon.sprite = shareSpriteAndroid;
		shareButton.icon.SetNativeSize();
		shareButton.icon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-5, 3);
	}

	public void Show(PuzzlePrizeModel artifactPrefab, UnityAction onClose)
	{
		base.Show();

		this.onClose = onClose;

		showSound.Play();

		starburst.gameObject.SetActive(true);
		starburst.backgroundImage1.DOColor(artifactPrefab.primaryColor, 0.8f).SetEase(Ease.InOutCubic);
		starburst.backgroundImage2.DOColor(artifactPrefab.secondaryColor, 0.8f).SetEase(Ease.InOutCubic);
		current = Instantiate(artifactPrefab);
		current.transform.SetParent(prizeContainer, false);
		current.Play(prizeWobble, 1.5f, 0.22f, false);
		SetLabels(current);

		closeButton.Enable();
		shareButton.Enable();
	}

	public PuzzlePrizeModel GetArtifact(Chapter chapter)
	{
		// Matches by the chapter's integer value; the first match wins, and null is returned when
		// no prefab matches.
		return artifactPrefabs.FirstOrDefault(t => t.chapter == (int) chapter);
	}

	protected override void OnShow()
	{
		ApplicationManager.instance.ui.header.Hide();
		ApplicationManager.instance.ui.footer.Hide();

		closeButton.OnButtonClick += OnCloseClick;
		shareButton.OnButtonClick += OnShareClick;
		nameLabel.text = string.Empty;
	}

	protected override void OnHide()
	{
		ApplicationManager.instance.ui.header.Show();
		ApplicationManager.instance.ui.footer.Show();

		if (current)
		{
			current.Dispose();
			Destroy(current.gameObject);
			current = null;
		}

		if (onClose != null)
		{
			// The callback is cleared after it runs, so a later hide cannot invoke it a second
			// time.
			onClose();
			onClose = null;
		}

		// Pairs with the subscriptions in OnShow so handlers are not stacked across repeated
		// shows.
		closeButton.OnButtonClick -= OnCloseClick;
		shareButton.OnButtonClick -= OnShareClick;
	}

	private void SetLabels(PuzzlePrizeModel prizeModel)
	{
		var name = prizeModel.GetNameLabel();
		var type = "— " + prizeModel.GetTypeLabel() + " —";

		nameLabel.text = name;
		typeLabel.text = type.ToUpper();

		// The type label is filled but kept hidden; its text is still passed to the share call.
		typeLabel.gameObject.SetActive(false);
	}

	private void OnCloseClick()
	{
		Hide();
	}

	private void OnShareClick()
	{
		StartCoroutine(nativeShare.ShareScreen(nameLabel.text, typeLabel.text, starburst.backgroundImage1.color, starburst.backgroundImage2.color, null));

		var artifactName = current.gameObject.name;
		// Instantiate names clones with a "(Clone)" suffix, so "Idol(Clone)" is logged as "Idol".
		artifactName = artifactName.Replace("(Clone)", string.Empty);
		ApplicationManager.instance.analyticsManager.LogScreen("Native Share - " + artifactName);
	}
}
