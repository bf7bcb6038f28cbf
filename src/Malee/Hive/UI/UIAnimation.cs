namespace Malee.Hive.UI {
	using UnityEngine;

	/// <summary>
	/// Plays a frame sequence: loops the frame index at frameRate and renders each new frame.
	/// </summary>
	public abstract class UIAnimation : MonoBehaviour {
		public float frameRate = 30f;

		private float time;
		private int frame = -1;

		public abstract int totalFrames { get; }

		public abstract void SortFrames();

		protected abstract void RenderFrame(int frame);

		void Update() {
			int totalFrames = this.totalFrames;
			if (totalFrames == 0) {
				return;
			}

			time += Time.deltaTime;
			int next = Mathf.FloorToInt(time * frameRate) % totalFrames;
			if (next != frame) {
				frame = next;
				RenderFrame(frame);
			}
		}
	}
}
