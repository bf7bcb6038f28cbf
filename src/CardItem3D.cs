using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A collected "moment" card: its picture inside a frame coloured by rarity, with the series logo,
/// the rarity corner and its title. Spawned from the Main pool by the moments viewer.
/// </summary>
public class CardItem3D : BaseComponent
{
	public Image cardImage;
	public Image frameImage;
	public Image innerFrameImage;
	public Image logoImage;
	public Image cornerImage;
	public Text titleLabel;

	private Card _data;

	public Card data { get { return _data; } }

	/// <summary>
	/// With animate set the card pops in from nothing; isLandscape picks the corner art.
	/// </summary>
	public void Initialize(Card card, Vector3 position, bool isLandscape, bool animate)
	{
		_data = card;

		rectTransform.localPosition = position;

		cardImage.sprite = LibraryManager.GetSprite(card.image);

		Color[] frameColors = CardHelper.GetRarityFrameColors(card.cardType, card.frameType);
		frameImage.color = frameColors[0];
		innerFrameImage.color = frameColors[1];

		logoImage.sprite = LibraryManager.GetSprite(CardHelper.GetFrameLogo(card.series));
		cornerImage.sprite = LibraryManager.GetSprite(CardHelper.GetFrameCorner(card.cardType, isLandscape));

		titleLabel.text = UIUtil.GetColorText(card.name.ToUpper(), CardHelper.GetRarityColorHex(card.cardType));

		if (animate)
		{
			transform.localScale = Vector3.zero;
			transform.DOScale(Vector3.one, 0.35f).SetEase(Ease.OutBack);
		}
	}

	public void Remove()
	{
		DOTween.Kill(transform);
		_data = null;

		MainManager.instance.pool.Despawn(transform);
	}
}
