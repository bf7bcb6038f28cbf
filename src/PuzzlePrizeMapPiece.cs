/*
 * Map-piece prize. After the base pop-in, it loads the chapter map behind the prize, showing the
 * pieces the user already owns. After a delay, the awarded piece flies into its slot while the map
 * moves forward and brightens. If there is no current level or the level has no map piece, chapter
 * 0, piece 0 is used.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PuzzlePrizeMapPiece : PuzzlePrizeModel
{	
	[SerializeField] private Image image;
	private PuzzlePrizeMapChapter mapChapter;

	public override void Play(
		ModelWobble modelWobble,
		float tweenDuration,
		float tweenDelay,
		bool playSound)
	{
		base.Play(modelWobble, tweenDuration, tweenDelay, playSound);

		var level = LevelManager.currentLevel;
		if (level != null && level.HasMapPiece)
		{
			SetMapPiece(level.mapPiece.chapter,
				level.mapPiece.index,
				tweenDuration,
				tweenDelay);
		}
		else
		{
			SetMapPiece(0, 0, tweenDuration, tweenDelay);
		}
	}

	private void SetMapPiece(int chapterIndex, int pieceIndex, float tweenDuration, float tweenDelay)
	{
		var map = LocalData.GetChapterMap(chapterIndex);
		// If the map is missing or the index is out of range, nothing more is done and the prize
		// shows only the base animation.
		if (map != null &&
			pieceIndex >= 0 &&
			pieceIndex < map.pieces.Length)
		{
			var mapChapterPrefab = Resources.Load<PuzzlePrizeMapChapter>("UI/Map Piece Chapter " + chapterIndex);
			mapChapter = Instantiate(mapChapterPrefab) as PuzzlePrizeMapChapter;
			mapChapter.transform.SetParent(model, false);
			// The map starts 500 units forward at 0.3 scale and is made the first sibling, so it
			// draws behind the piece image, which sits 250 units back.
			mapChapter.transform.localPosition = Vector3.forward * 500;
			mapChapter.transform.localScale = Vector3.one * 0.3f;
			mapChapter.transform.localRotation = Quaternion.identity;
			mapChapter.transform.SetAsFirstSibling();
			mapChapter.ShowPiecesExcept(User.Instance.GetChapterState(chapterIndex), pieceIndex);

			image.sprite = map.pieces[pieceIndex];
			image.transform.localPosition = Vector3.back * 250;
			// The coroutine starts only after mapChapter is assigned, which DoTweenAfter relies
			// on. For example, duration 0.5 and delay 0.5 wait 0.65 s.
			StartCoroutine(DoTweenAfter(
				(tweenDuration + tweenDelay) * 0.65f,
				pieceIndex));
		}
	}
	
	private IEnumerator DoTweenAfter(float delay, int pieceIndex)
	{
		yield return new WaitForSeconds(delay);
		var targetMapPiece = mapChapter.mapPieces[pieceIndex];
		// The image is reparented next to its target slot while keeping its world position. Local
		// moves and sizes then match the slot's values directly.
		image.transform.SetParent(
			targetMapPiece.transform.parent,
			true);
		image.transform.DOLocalMove(
			targetMapPiece.transform.localPosition,
			1f).SetEase(Ease.InOutCubic);
		image.transform.DOScale(Vector3.one, 1f).SetEase(Ease.InCubic);
		image.rectTransform.DOSizeDelta(
			targetMapPiece.rectTransform.sizeDelta, 1f).SetEase(Ease.InCubic);
		mapChapter.transform.DOLocalMove(
			Vector3.zero,
			1.5f).SetEase(Ease.InOutCubic);
		mapChapter.transform.DOScale(Vector3.one * 0.65f, 1.5f).SetEase(Ease.InOutCubic);
		// The brightening starts 1 s into the map's 1.5 s move toward the camera.
		mapChapter.FadeToBright(0.88f, 1f);
	}
}
