/*
 * Glyphs that appear over a trigger once it is used. A Link spawns one pooled Symbol per
 * placeholder in a model definition, copies each placeholder's local placement and hides the
 * placeholders. It keeps the symbols hidden until Show, which records the reveal in the game state
 * unless restoring, then reveals every symbol. Each symbol shows one sprite picked by type and
 * fades in with a delay that grows the lower it sits on screen, with sound and particles.
 */
using UnityEngine;
using System.Linq;
using Malee.Hive.Linq;
using DG.Tweening;

public class PuzzleSymbol : MonoBehaviour
{
	public enum RevealType
	{
		Default,
		FromHint,
		Restore
	}

	public class Link
	{
		private PuzzleSymbol[] symbols;

		#region Properties
		public bool isVisible
		{
			get; private set;
		}

		public PuzzleCoordinate coordinate
		{
			get; private set;
		}
		#endregion

		#region Constructors
		public Link(AssetModelDefinition definition, int type, PuzzleCoordinate coordinate, Quaternion rotation)
		{	
			this.isVisible = false;
			this.coordinate = coordinate;

			// create symbols
			symbols = new PuzzleSymbol[definition.symbols.Length];
			for(int i = 0; i < definition.symbols.Length; i++)
			{
				var symbol = definition.symbols[i];
				var symbolController = PuzzleManager.instance.pool.Spawn("Symbol", Vector3.zero, Quaternion.identity, symbol.transform.parent).GetComponent<PuzzleSymbol>();
				symbolController.transform.localScale = symbol.transform.localScale;
				symbolController.transform.localPosition = symbol.transform.localPosition;
				// The world rotation combines the given rotation with the placeholder's local one.
				symbolController.transform.rotation = rotation * symbol.transform.localRotation;
				symbolController.SetDefinition(type, symbol);
				symbol.transform.gameObject.SetActive(false);
				// Hide(true) zeroes alpha and deactivates at once, so new symbols start invisible.
				symbolController.Hide(true);
				symbols[i] = symbolController;
			}
		}
		#endregion

		public void Show(PuzzleSymbol.RevealType type)
		{
			isVisible = true;
			if(type != RevealType.Restore)
			{
				User.Instance.gameState.AddRevealed(coordinate, GameState.RevealedType.Symbol);
			}
			
			for(int i = 0, length = symbols.Length; i < length; i++)
			{
				symbols[i].Show(type);
			}
		}

		public static implicit operator bool(Link link)
		{
			return link != null;
		}
	}

	#region Constants
	public const int MAX_SYMBOLS = 6;
	#endregion

	#region Fields

	[SerializeField] private Color lightColor = Color.white;
	[SerializeField] private Color darkColor = Color.black;
	[SerializeField] private ParticleSystem revealParticles;
	[SerializeField] private ParticleSystem normalParticles;
	[SerializeField] private ParticleSystem flash;
	[SerializeField] private SpriteRenderer[] types;

	private int type;
	private SpriteRenderer sprite;

	public SoundClip revealSound;

	#endregion

	#region Public

	public void SetDefinition(int type, AssetModelDefinition.Symbol def)
	{
		this.type = type;

		for(int i = 0; i < types.Length; i++)
		{
			// turn on all mesh renders for the specific type
			types[i].gameObject.SetActive(i == type);
		}

		// type indexes types directly, so it must be below types.Length.
		sprite = types[type];
		sprite.color = def.color * (def.light ? lightColor : darkColor);
	}

	public void Show(RevealType type)
	{
		gameObject.SetActive(true);

		// Restore reveals with no delay. Default waits 0.4 seconds and uses the normal particles,
		// while FromHint uses the reveal particles straight away.
		var delay = type != RevealType.Restore ? GetDelay() : 0f;
		if(type == RevealType.Default)
		{
			DOVirtual.DelayedCall(0.4f, () => 
			{
				Reveal(delay, normalParticles, type);
			
			});
		}
		else
		{
			Reveal(delay, revealParticles, type);
		}
	}

	public void Hide(float time)
	{
		Hide(false, time);
	}

	public void Hide(bool instant)
	{
		Hide(instant, 1.2f);
	}

	#endregion

	#region Private

	private void Hide(bool instant, float time)
	{
		var color = sprite.color;
		color.a = 0f;

		if(instant)
		{
			sprite.color = color;
			gameObject.SetActive(false);
		}
		else
		{
			sprite.DOColor(color, time).SetEase(Ease.OutCubic).OnComplete(() => 
			{
				gameObject.SetActive(false);	
			});
		}
	}

	private float GetDelay()
	{
		var p = PuzzleManager.instance.gameCamera.camera.WorldToViewportPoint(transform.position);
		// A viewport height of 0.65 or above gives 0 seconds and 0.1 or below gives 1, clamped; a
		// symbol at 0.375 waits 0.5 seconds.
		var t = Mathf.InverseLerp(0.65f, 0.1f, p.y);
		return Mathf.Lerp(0f, 1f, t);
	}

	private void Reveal(float delay, ParticleSystem particles, RevealType type)
	{
		if(type != RevealType.Restore)
		{
			revealSound.Play(40f, delay * 0.92f, 0f);

			// turn off particles for symbols that are bent away from us
			var camera = PuzzleManager.instance.gameCamera.camera;
			var dot = Vector3.Dot(camera.transform.forward, transform.up);
			// Flash and particles play only when the symbol's up axis does not point along the
			// camera's view, with the flash starting at 92% of the delay.
			if(dot <= 0f)
			{
				flash.startDelay = delay * 0.92f;
				flash.Play();
				particles.startDelay = delay;
				particles.Play();
			}
		}
		var color = sprite.color;
		// Fades in to alpha 0.807 over 1.2 seconds once the delay has passed.
		color.a = 0.807f;
		sprite.DOColor(color, 1.2f).SetEase(Ease.OutCubic).SetDelay(delay);
	}

	#endregion
}
