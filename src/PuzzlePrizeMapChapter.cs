/*
 * Holds the map art for one chapter and shows which pieces the user owns, dimmed, then brightens
 * them together with the background.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PuzzlePrizeMapChapter : MonoBehaviour
{
	public Image[] mapPieces;
	public Image background;

	public void ShowPiecesExcept(ChapterState state, int pieceIndex)
	{
		// The background and the visible pieces are tinted 60% grey, so that FadeToBright has
		// something to brighten toward white.
		background.color = new Color(0.6f, 0.6f, 0.6f, 1f);

		for (var i = 0; i < mapPieces.Length; i++)
		{
			var mapPiece = mapPieces[i];
			// The piece being awarded is hidden even if the state already holds it, so it can be
			// added visually.
			if (state.HasMapPiece(i) && i != pieceIndex)
			{
				mapPiece.gameObject.SetActive(true);
				mapPiece.color = new Color(0.6f, 0.6f, 0.6f, 1f);
			}
			else
			{
				mapPiece.gameObject.SetActive(false);
			}
		}
	}

	public void FadeToBright(float time, float delay)
	{
		background.DOColor(Color.white,
			time)
			.SetEase(Ease.OutCirc)
			.SetDelay(delay);

		for (var i = 0; i < mapPieces.Length; i++)
		{
			var mapPiece = mapPieces[i];
			// Only pieces left active by ShowPiecesExcept are brightened, so hidden ones stay
			// hidden.
			if (mapPiece.gameObject.activeSelf)
			{
				mapPiece.DOColor(Color.white,
					time)
					.SetEase(Ease.OutCirc)
					.SetDelay(delay);
			}
		}
	}
}
