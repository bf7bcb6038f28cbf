/*
 * Places a spotlight shaft in front of the camera and aims it at its parent's position. A glow
 * sprite is set on the floor tile beside that position, away from the light. `Start` picks the
 * tint from the environment. `DoUpdate` animates the scale and alpha of each ray. `PreOrient` must
 * be called before a sequence of `Orient(moveRatio)` calls, because it captures the rotation and
 * glow height that those calls blend away from. `TweenOut` shrinks the shaft and then hides it.
 * `TweenIn` cancels that tween and re-enables the shaft.
 */
using UnityEngine;
using System;
using Malee.Hive.Util;
using DG.Tweening;

public class LightShaft : MonoBehaviour
{
	private const float GLOW_OFFSET = 0.2f;

	[SerializeField]
	private Transform glow;

	[SerializeField]
	private SpriteRenderer glowSprite;

	[SerializeField]
	private AnimationCurve glowEasing;

	[SerializeField]
	private LightRay[] rays;

	private bool initialized;
	/// <summary>
	/// World position worked out from `fromCoords` on each `Orient` call.
	/// </summary>
	private Vector3 position;
	/// <summary>
	/// Viewport coordinates taken once from `SpotlightManager`. The z value is overwritten with a
	/// camera distance on every call.
	/// </summary>
	private Vector3 fromCoords;
	private Color color;

	private Quaternion startRotation;
	private Vector3 startGlowPosition;
	private PuzzleCoordinate tileCoord = new PuzzleCoordinate();

	public Vector3 targetScale = Vector3.one;
	public RangedFloat scaleDist = new RangedFloat(10f, 21f, false);
	public RangedFloat scale = new RangedFloat(0.4f, 1f, true);

	[Range(0f, 1f)]
	public float zDepth = 0.6f;

	private void Start()
	{
		if (PuzzleEnvironmentManager.instance)
		{
			this.color = PuzzleEnvironmentManager.instance.environment.spotlightColor;
		}
		else
		{
			this.color = Color.white;
		}

		this.glowSprite.color = this.color;
	}

	public void DoUpdate(float t)
	{
		// `wave` runs from 0 to 1. At 1 a ray is 1.1 times its set width and 2 times its set
		// height. Alpha ping-pongs over `alphaTime` seconds using `Time.time` rather than `t`. An
		// `alphaTime` of 0 keeps alpha at the curve's value for 0. `this.color` is reused for
		// every ray, with only its alpha rewritten.
		for (int i = 0, dim = rays.Length; i < dim; i++)
		{
			LightRay ray = rays[i];
			float wave = 0.5f + Mathf.Sin(t * ray.scaleFrequency) * 0.5f;
			Vector3 s = ray.scale;
			s.x = Mathf.Lerp(s.x, s.x * 1.1f, wave);
			s.y = Mathf.Lerp(s.y, s.y * 2f, wave);
			ray.sprite.transform.localScale = s;

			float x = ray.alphaTime > 0f ? Mathf.PingPong(Time.time, ray.alphaTime) / ray.alphaTime : 0f;
			this.color.a = Mathf.Lerp(ray.minAlpha, ray.maxAlpha, ray.alphaEasing.Evaluate(x));
			ray.sprite.color = this.color;
		}
	}

	public void PreOrient()
	{
		this.startRotation = this.transform.rotation;
		this.startGlowPosition = this.glow.position;
		// Keeps the starting glow height at `GLOW_OFFSET` (0.2) or above.
		this.startGlowPosition.y = Mathf.Max(GLOW_OFFSET, this.startGlowPosition.y);
	}

	public void Orient(float shadowRadius, float moveRatio)
	{
		// Does nothing without a puzzle camera.
		Camera cam = PuzzleManager.instance ? PuzzleManager.instance.gameCamera.camera : null;

		if (cam)
		{
			Vector3 playerPos = this.transform.parent.position;
			Vector3 camPos = cam.transform.position;

			// If `SpotlightManager` is absent, the shaft stays uninitialized and is retried on the
			// next call, with `fromCoords` at its default meanwhile.
			if (!this.initialized)
			{
				if (SpotlightManager.instance)
				{
					this.initialized = true;
					this.fromCoords = SpotlightManager.instance.GetNextLightPosition();
				}
			}

			// `ViewportToWorldPoint` reads z as the distance from the camera. A camera-to-parent
			// distance of 20 with `zDepth` 0.6 places the light 12 units out.
			this.fromCoords.z = (playerPos - camPos).magnitude * this.zDepth;

			this.position = cam.ViewportToWorldPoint(this.fromCoords);
			this.transform.position = this.position;

			Vector3 playerLightPos = playerPos - this.position;
			Vector3 playerLightForward = playerLightPos.normalized;
			Vector3 lightCamForward = (this.position - camPos).normalized;
			// A light-to-parent distance of 15.5 with `scaleDist` at 10–21 gives t = 0.5, which
			// `scale.GetValue` turns into a size multiplier.
			float scaleDistT = Mathf.InverseLerp(this.scaleDist.minValue, this.scaleDist.maxValue, playerLightPos.magnitude);
			Vector3 targetScale = this.targetScale * this.scale.GetValue(scaleDistT);

			this.transform.localScale = targetScale;

			// The up vector is perpendicular to both the beam and the camera-to-light line. This
			// turns the shaft about its own axis toward the camera.
			Quaternion targetRotation = Quaternion.LookRotation(playerLightPos, Vector3.Cross(playerLightForward, lightCamForward));

			this.transform.rotation = Quaternion.Lerp(this.startRotation, targetRotation, this.glowEasing.Evaluate(moveRatio));

			Vector3 playerViewport = cam.WorldToViewportPoint(playerPos);
			Vector3 lightViewport = cam.WorldToViewportPoint(this.position);

			// Screen positions are clamped to the viewport and flattened into x/z. This way the
			// on-screen direction from the light to the parent becomes a floor direction. The glow
			// is pushed 0.8 × `shadowRadius` along it, past the parent. If both points coincide,
			// `Normalize` gives zero and the glow sits at the parent.
			playerViewport.Set(Mathf.Clamp01(playerViewport.x), 0f, Mathf.Clamp01(playerViewport.y));
			lightViewport.Set(Mathf.Clamp01(lightViewport.x), 0f, Mathf.Clamp01(lightViewport.y));

			Vector3 virtualWorldPos = playerViewport - lightViewport;
			virtualWorldPos.Normalize();

			Vector3 glowPlayerPos = playerPos + (virtualWorldPos * shadowRadius * 0.8f);
			Vector3 floor = playerPos + PuzzleTilesManager.instance.GetTilePadding();
			// Tile rows run along negative world z, so z is negated before being divided by the
			// tile gap.
			int tx = Mathf.RoundToInt(floor.x / PuzzleGlobals.TILE_GAP);
			int ty = Mathf.RoundToInt(-floor.z / PuzzleGlobals.TILE_GAP);

			this.tileCoord.Set(tx, ty);
			PuzzleTile tile = PuzzleTilesManager.instance.GetTile(this.tileCoord);
			bool showGlow = this.CanShowGlow(tile);

			if (showGlow)
			{
				// Follows the component's enabled flag, so the glow stays hidden after `TweenOut`.
				this.glowSprite.enabled = this.enabled;

				if (tile.assignedEntity != null)
				{
					// The glow height blends from the captured start to 0.2 above the top of the
					// occupying entity, or to 0.2 above the floor when the tile is free.
					glowPlayerPos.y = Mathf.Lerp(this.startGlowPosition.y, tile.assignedEntity.bounds.max.y + GLOW_OFFSET, this.glowEasing.Evaluate(moveRatio));
				}
				else
				{
					glowPlayerPos.y = Mathf.Lerp(this.startGlowPosition.y, GLOW_OFFSET, this.glowEasing.Evaluate(moveRatio));
				}
			}
			else if (this.glowSprite.enabled)
			{
				this.glowSprite.enabled = false;
				glowPlayerPos.y = GLOW_OFFSET;
			}

			Vector3 glowToLight = this.position - glowPlayerPos;
			Vector3 cameraToGlow = (glowPlayerPos - camPos).normalized;

			this.glow.position = glowPlayerPos;
			this.glow.rotation = Quaternion.LookRotation(glowToLight, Vector3.Cross(glowToLight.normalized, cameraToGlow));
		}
	}

	public void TweenOut()
	{
		// Only the x and y of the scale shrink, over 0.5 s, before `Hide` deactivates both
		// objects.
		this.enabled = false;
		this.glowSprite.enabled = false;

		Vector3 s = this.transform.localScale;
		s.x = s.y = 0f;

		this.transform.DOScale(s, 0.5f)
			.SetEase(Ease.InOutCubic)
			.OnComplete(this.Hide);
	}

	public void TweenIn()
	{
		// Killing the tween stops a pending `TweenOut` from calling `Hide`. Scale is not restored
		// here; the next `Orient` sets it again.
		this.transform.DOKill();
		this.gameObject.SetActive(true);
		this.enabled = true;
		this.glowSprite.enabled = true;
	}

	public void Show()
	{
		this.gameObject.SetActive(true);
		this.glow.gameObject.SetActive(true);
	}

	public void Hide()
	{
		this.gameObject.SetActive(false);
		this.glow.gameObject.SetActive(false);
	}

	/// <summary>
	/// Missing tiles and holes get no glow. An elevator tile shows it only while its assigned
	/// entity is active.
	/// </summary>
	private bool CanShowGlow(PuzzleTile tile)
	{
		if (!tile)
		{
			return false;
		}

		switch (tile.data.type)
		{
			case PuzzleTileType.Hole:
				return false;

			case PuzzleTileType.Elevator:
				return tile.assignedEntity.data.isActive;
				
			default:
				return true;
		}
	}

	[Serializable]
	private class LightRay
	{
		public SpriteRenderer sprite;
		public float rotation;
		public float minAlpha;
		public float maxAlpha;
		public float alphaTime;
		public AnimationCurve alphaEasing;
		public Vector3 scale;
		public float scaleFrequency = 1f;
	}
}
