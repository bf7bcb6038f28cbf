namespace Malee.Hive.UI {
	using System;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Animation for RawImage.
	/// </summary>
	public class RawImageAnimation : UIAnimation {
		public RawImage target;
		public Texture[] frames;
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
			// Sorts in place by name string compare; a null texture here would throw on x.name.
			Array.Sort(frames, delegate(Texture x, Texture y) {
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

				// Out-of-range frames show the first or last texture instead of throwing.
				frame = Mathf.Clamp(frame, 0, totalFrames - 1);

				Texture oldTexture = target.texture;
				Texture newTexture = frames[frame];

				// A null entry leaves the previous texture showing.
				if (newTexture != null) {

					target.texture = newTexture;

					// Resizing only on an actual texture change avoids relayout every frame while
					// the same texture is held.
					if (newTexture != oldTexture && setNativeSize) {
						target.SetNativeSize();
					}
				}
			}
		}
	}
}
