/*
 * Fades and/or scales every child mesh between zero and its recorded starting values. `OnEnable`
 * records each renderer's material alpha and parent scale, and can play the In transition.
 * `PlayEffect` stops any running transition and starts a coroutine that changes a 0–1 factor each
 * frame. `OnDisable` stops it and restores the recorded values. Alpha changes go through
 * `sharedMaterial`, so every renderer using the same material sees them.
 */
using System.Collections;
using UnityEngine;

public class RewardMeshTransition : MonoBehaviour
{
	public enum TransitionDirection
	{
		In,
		Out
	}
	public float fadeInDuration;
	public float fadeOutDuration;
	public bool useScale;
	public bool useAlpha;
	public bool playOnEnable;

	/// <summary>
	/// Fetched lazily. It is fetched again while empty, so an object with no meshes searches again
	/// on every access.
	/// </summary>
	private MeshRenderer[] _cachedMeshRenderers;
	private IEnumerator _functionEffect;
	/// <summary>
	/// Indexed in parallel with the renderer array. Entries are filled only when the matching
	/// option is on.
	/// </summary>
	private Vector3[] _initialScale;
	private float[] _initialAlpha;

	private MeshRenderer[] CachedMeshRenderers
	{
		get
		{
			if (this._cachedMeshRenderers == null || this._cachedMeshRenderers.Length == 0)
			{
				this._cachedMeshRenderers = GetComponentsInChildren<MeshRenderer>();
			}

			return this._cachedMeshRenderers;
		}
	}

	private void OnEnable()
	{
		this.InitializeValues();

		if (playOnEnable)
		{
			this.PlayEffect(TransitionDirection.In);
		}
	}

	private void OnDisable()
	{
		this.StopEffect();
		this.ResetTransition();
	}

	private void InitializeValues()
	{
		this._initialAlpha = new float[this.CachedMeshRenderers.Length];
		this._initialScale = new Vector3[this.CachedMeshRenderers.Length];

		for (int i = 0; i < this.CachedMeshRenderers.Length; i++)
		{
			//Record initial alpha value
			if (this.useAlpha == true && this.CachedMeshRenderers[i].sharedMaterial.HasProperty("_Color") == true)
			{
				float currentAlpha = this.CachedMeshRenderers[i].sharedMaterial.color.a;

				this._initialAlpha[i] = currentAlpha;
			}

			//Record initial Scale
			if (this.useScale == true)
			{
				// Scale is read from and written to the renderer's parent transform, not the
				// renderer's own.
				Vector3 scale = this.CachedMeshRenderers[i].transform.parent.localScale;

				this._initialScale[i] = scale;
			}
		}
	}

	private void ResetTransition()
	{
		for (int i = 0; i < this.CachedMeshRenderers.Length; i++)
		{
			//Alpha
			if (this.useAlpha == true && this.CachedMeshRenderers[i].sharedMaterial.HasProperty("_Color") == true)
			{
				Color color = this.CachedMeshRenderers[i].sharedMaterial.color;

				color.a = this._initialAlpha[i];
				this.CachedMeshRenderers[i].sharedMaterial.color = color;
			}

			//Scale
			if (this.useScale == true)
			{
				this.CachedMeshRenderers[i].transform.parent.localScale = this._initialScale[i];
			}
		}
	}

	public void PlayEffect(TransitionDirection direction)
	{
		this.StopEffect();

		this._functionEffect = this.HandlePlayEffect(direction);
		this.StartCoroutine(this._functionEffect);
	}

	private void StopEffect()
	{
		if (this._functionEffect != null)
		{
			this.StopCoroutine(this._functionEffect);
			this._functionEffect = null;
		}

		this.StopAlpha();
		this.StopScale();
	}

	private IEnumerator HandlePlayEffect(TransitionDirection direction)
	{
		if (this.useAlpha == true)
		{
			this.StartAlpha(direction);
		}
		if (this.useScale == true)
		{
			this.StartScale(direction);
		}

		// With a duration of 0.5 s, a time of 0.25 gives n = 0.5 (In) or 0.5 (Out). With a
		// duration of 0, the loop runs once and n becomes infinite. The clamping lerps then give
		// full values for In and zero for Out.
		float n = 0;
		float currentTime = 0;
		float totalTime = 0;

		if (direction == TransitionDirection.In)
		{
			totalTime = this.fadeInDuration;
		}
		else
		{
			totalTime = this.fadeOutDuration;
		}

		// A zero-second wait resumes on the next frame, so progress follows `Time.deltaTime`.
		WaitForSeconds wait = new WaitForSeconds(0f);

		while (currentTime <= totalTime)
		{
			currentTime += Time.deltaTime;
			// Can exceed 1 on the final frame. `Lerp` clamps it.
			n = currentTime / totalTime;

			if (direction == TransitionDirection.Out)
			{
				n = 1 - n;
			}

			if (this.useScale == true)
			{
				this.SetScaleN(n);
			}
			if (this.useAlpha == true)
			{
				this.SetAlphaN(n);
			}

			yield return wait;
		}
	}

	private void SetScaleN(float n)
	{
		if (this.useScale == false)
		{
			return;
		}

		for (int i = 0; i < this.CachedMeshRenderers.Length; i++)
		{
			Vector3 scale = Vector3.Lerp(Vector3.zero, this._initialScale[i], n);

			this.CachedMeshRenderers[i].transform.parent.localScale = scale;
		}
	}

	private void SetAlphaN(float n)
	{
		if (this.useAlpha == false)
		{
			return;
		}

		for (int i = 0; i < this.CachedMeshRenderers.Length; i++)
		{
			if (this.CachedMeshRenderers[i].sharedMaterial.HasProperty("_Color") == false)
			{
				continue;
			}

			// Materials without `_Color` are skipped, matching what `InitializeValues` recorded.
			float alpha = Mathf.Lerp(0, this._initialAlpha[i], n);
			Color color = this.CachedMeshRenderers[i].sharedMaterial.color;

			color.a = alpha;
			this.CachedMeshRenderers[i].sharedMaterial.color = color;
		}
	}

	private void StartScale(TransitionDirection direction)
	{
		if (direction == TransitionDirection.In)
		{
			this.SetScaleN(0);
		}
		else
		{
			this.SetScaleN(1);
		}
	}

	private void StartAlpha(TransitionDirection direction)
	{
		if (direction == TransitionDirection.In)
		{
			this.SetAlphaN(0);
		}
		else
		{
			this.SetAlphaN(1);
		}
	}

	private void StopScale()
	{
	}

	private void StopAlpha()
	{
	}
}
