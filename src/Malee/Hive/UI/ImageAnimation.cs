namespace Malee.Hive.UI {
	using System;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Animation for Image.
	/// </summary>
	public class ImageAnimation : UIAnimation {
		public Image target;
		public Sprite[] frames;
		public bool setNativeSize = true;

		/// <summary>
		/// Gets frame count.
		/// </summary>
		/// <value>The total frames.</value>
		public override int totalFrames {
			get {
				return (frames != null) ? frames.Length : 0;
			}
		}

		public override void SortFrames() {
			// Sorts in place by ordinal-culture string compare of names, so "f10" sorts before
			// "f2"; a null frame here would throw on x.name.
			Array.Sort(frames, delegate(Sprite x, Sprite y) {
				return string.Compare(x.name, y.name);
			});
		}

		/// <summary>
		/// Renders a specific frame.
		/// </summary>
		/// <param name="frame">Frame index.</param>
		protected override void RenderFrame(int frame) {

			int totalFrames = this.totalFrames;

			if (target != null && totalFrames > 0) {

				// Out-of-range frames show the first or last sprite instead of throwing.
				frame = Mathf.Clamp(frame, 0, totalFrames - 1);

				Sprite oldSprite = target.sprite;
				Sprite newSprite = frames[frame];
				
				// A null entry leaves the previous sprite showing rather than blanking the image.
				if (newSprite != null) {

					target.sprite = newSprite;

					// Resizing only on an actual sprite change avoids relayout every frame while
					// the same sprite is held.
					if (newSprite != oldSprite && setNativeSize) {
						target.SetNativeSize();
					}
				}
			}
		}
	}
}
