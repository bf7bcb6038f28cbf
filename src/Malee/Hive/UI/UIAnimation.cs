namespace Malee.Hive.UI {
	using UnityEngine;

	/// <summary>
	/// Plays a frame sequence: advances the frame index at frameRate each Update and renders it.
	/// </summary>
	public abstract class UIAnimation : MonoBehaviour {
		public float frameRate = 30f;
		public bool loop = true;
		public bool playing = true;

		private float time;
		private int frame = -1;

		public abstract int totalFrames { get; }

		public abstract void SortFrames();

		protected abstract void RenderFrame(int frame);

		void Update() {
			int totalFrames = this.totalFrames;
			if (!playing || totalFrames == 0) {
				return;
			}

			time += Time.deltaTime;
			int next = Mathf.FloorToInt(time * frameRate);
			if (loop) {
				next %= totalFrames;
			} else if (next >= totalFrames) {
				// A single run stops on its last frame.
				next = totalFrames - 1;
				playing = false;
			}

			if (next != frame) {
				frame = next;
				RenderFrame(frame);
			}
		}
	}
}
