/*
 * Draws one chapter on a map: its collected map pieces and, once the chapter is available and
 * complete, its artifact. UpdateState reads a ChapterState. The first call records the artifact's
 * rest pose and shows the pieces without animation. Later calls for the current chapter fly in
 * newly gained pieces with staggered delays and play a one-time artifact reveal, marking it seen
 * and saving the user. Pointer handlers shrink the item while pressed and raise onArtifactPress on
 * click, but only while the artifact is visible.
 */
using DG.Tweening;
using Malee.Hive.Objects;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChapterItem : BaseComponent, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
	public ChapterState state { get; private set; }

	public class ChapterItemEvent : UnityEngine.Events.UnityEvent<ChapterItem> { }
	public ChapterItemEvent onArtifactPress = new ChapterItemEvent();

	public const float PIECE_MOVE_TIME = 0.6f;

	public Color unlockedColor;
	public Color lockedColor;
	public Image[] mapPieces;
	public Transform artifact;

	public SoundClip moveSound;
	public SoundClip artifactReveal;

	TransformReference artifactOrientation;


	public void UpdateState(ChapterState state, bool isCurrent)
	{
		this.state = state;

		// The first call is detected by the stored pose having no transform. Pieces are set
		// directly here, so the loop below finds them already active and does not animate them.
		if (!artifactOrientation.transform)
		{
			artifactOrientation = new TransformReference(artifact);

			for (int i = 0; i < mapPieces.Length; i++)
			{
				mapPieces[i].gameObject.SetActive(state.HasMapPiece(i));
			}
		}

		var delay = 0f;

		for (int i = 0; i < mapPieces.Length; i++)
		{
			var piece = mapPieces[i];

			if (state.HasMapPiece(i))
			{
				// Only pieces that are owned but still hidden animate, and only on the current
				// chapter. Each one adds 0.08–0.12s of delay, so the third starts about 0.16–0.24s
				// in.
				if (!piece.gameObject.activeSelf && isCurrent)
				{
					piece.gameObject.SetActive(true);
					MovePiece(piece, delay);
					delay += Random.Range(0.08f, 0.12f);
				}
			}
			else
			{
				piece.gameObject.SetActive(false);
			}
		}

		if (state.chapter.available && state.IsComplete)
		{
			// An already-seen artifact is shown at once; an unseen one stays hidden unless the
			// reveal below runs.
			artifact.gameObject.SetActive(state.artifactSeen);

			if (!state.artifactSeen && isCurrent)
			{
				// The seen flag is saved before animating, so the reveal plays only once.
				state.artifactSeen = true;
				User.Save();

				artifactReveal.Play();
				artifact.gameObject.SetActive(true);
				// The artifact starts 3000 units back and 1000 up from rest and is turned 90°
				// about world up. It then moves home over 3s and rotates back over 1.2s.
				artifact.localPosition = artifactOrientation.localPosition - Vector3.forward * 3000 + Vector3.up * 1000;
				artifact.Rotate(Vector3.up, 90, Space.World);

				// Stops any running tween on the artifact so the reveal tweens do not compete with
				// it.
				DOTween.Kill(artifact, false);
				var delta = 3.0f;
				artifact.DOLocalMove(artifactOrientation.localPosition, delta).SetEase(Ease.OutElastic, 0.03f, delta / 1.5f);
				artifact.DOLocalRotate(artifactOrientation.localRotation.eulerAngles, delta * 0.4f, RotateMode.FastBeyond360).SetEase(Ease.InOutQuad);
			}
			else if (!DOTween.IsTweening(artifact))
			{
				// With no reveal running, the artifact snaps back to its recorded pose.
				artifactOrientation.Restore();
			}
		}
		else
		{
			artifact.gameObject.SetActive(false);
		}
	}

	private void MovePiece(Image piece, float delay)
	{
		var normalPos = (Vector3)piece.rectTransform.anchoredPosition;
		var direction = normalPos.normalized;
		// The start point is pushed 500 units outward from the centre and 800 toward negative z.
		// For example, a piece at (100,0) starts at (600,0,-800).
		var startPos = normalPos + direction * 500 - Vector3.forward * 800;
		var normalRotation = piece.transform.localEulerAngles;

		piece.color = new Color(1, 1, 1, 0);
		piece.rectTransform.anchoredPosition3D = startPos;
		// The yaw is proportional to the outward x direction, so a piece on the right starts
		// turned -60°.
		piece.transform.Rotate(Vector3.up, -direction.x * 60, Space.Self);

		piece.DOColor(Color.white, 0.2f).SetEase(Ease.OutCubic).SetDelay(delay);
		piece.rectTransform.DOAnchorPos3D(normalPos, PIECE_MOVE_TIME).SetEase(Ease.OutExpo).SetDelay(delay);
		piece.transform.DOLocalRotate(normalRotation, PIECE_MOVE_TIME).SetEase(Ease.OutCubic).SetDelay(delay);

		moveSound.Play(1, delay, 0f);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (artifact.gameObject.activeSelf)
		{
			// Press feedback only appears when the artifact is shown, while OnPointerUp always
			// restores the scale.
			transform.DOScale(Vector3.one * 0.9f, 0.12f).SetEase(Ease.OutCubic);
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		transform.DOScale(Vector3.one, 0.12f).SetEase(Ease.InOutCubic);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (artifact.gameObject.activeSelf)
		{
			onArtifactPress.Invoke(this);
		}
	}
}
