/*
 * Pooled map image that displays a sprite at its native size and records a linked level, which is
 * -1 by default. Remove clears the sprite before despawning the item to the shared pool.
 */
using Malee.Hive.Attributes;

using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class MapIllustrationItem : BaseComponent {

	private Image _image;
	public Image image {  get {
			if (!_image)
				_image = GetComponent<Image>();
			return _image;
		} }

	[MinMax(-1)]
	public int linkedLevel = -1;

	public void Initialize (Sprite mapImage, int linkedLevel) {
		image.sprite = mapImage;
		image.SetNativeSize ();

		this.linkedLevel = linkedLevel;
	}

	public void Remove () {
		image.sprite = null;
		MainManager.instance.pool.Despawn (transform);
	}

	protected override void OnShow () {
	}

	protected override void OnHide () {
	}
}
