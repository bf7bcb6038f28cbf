namespace Malee.Hive.UI {
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// An empty Graphics GameObject used to reliably receive UI events.
	/// </summary>
	public class EmptyGraphic : Graphic {

		/// <summary>
		/// Clearing the vertex helper draws nothing, yet the Graphic still takes part in raycasts,
		/// so clicks and touches land here.
		/// </summary>
		protected override void OnPopulateMesh(VertexHelper vh) {
			vh.Clear();
		}
	}
}
