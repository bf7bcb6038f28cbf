/*
 * Plays a one-shot burst: Play activates the object, restarts its particles, scales it up and
 * fades the starbursts and rays on staggered delays, while Update spins the layers at fixed rates.
 * Stop zeroes the scale and hides the object, so the next Play grows from nothing.
 */
using DG.Tweening;
using UnityEngine;

public class CardPackBurst : MonoBehaviour 
{
	public string sortingLayerName;
	public float scale = 60;

	public SpriteRenderer starburst1;
	public SpriteRenderer starburst2;
	public SpriteRenderer brightBurst;

	public Transform ray1;
	public Transform ray2;
	public Transform ray3;
	public Transform ray4;
	Transform[] rays;

	public ParticleSystem particles;

	void Awake()
	{
		// Puts every child renderer on the named sorting layer at order 2, so all the layers draw
		// together.
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach(Renderer r in renderers)
		{
			r.sortingLayerID = SortingLayer.NameToID(sortingLayerName);
			r.sortingOrder = 2;
		}

		rays = new Transform[4] { ray1, ray2, ray3, ray4 };
	}

	void Update()
	{
        // Rates are in degrees per second around world Z; for example, starburst 1 turns 5 degrees
        // per second.
        Vector3 rot = (Vector3.forward) * Time.deltaTime;
		starburst1.transform.Rotate(rot*5, Space.World);
		starburst2.transform.Rotate(rot*-2, Space.World);

		ray1.transform.Rotate(rot*2, Space.World);
		ray2.transform.Rotate(rot*4, Space.World);
		ray3.transform.Rotate(rot*-2, Space.World);
		ray4.transform.Rotate(rot*-4, Space.World);
	}

	public void Stop()
	{
		transform.localScale = Vector3.zero;
		gameObject.SetActive(false);
	}

	public void Play(float delay)
	{
		gameObject.SetActive(true);
		particles.Stop();
		particles.Play();

		transform.DOScale(Vector3.one * scale, 0.3f).SetDelay(delay);

		brightBurst.color = Color.white;
		brightBurst.DOFade(0, 0.2f).SetDelay(delay + 0.1f).SetEase(Ease.OutCirc);

		starburst1.color = Color.white;
		starburst1.DOFade(0, 1).SetDelay(delay + 0.3f);

		starburst2.color = Color.white;
		starburst2.DOFade(0, 1.5f).SetDelay(delay + 0.3f);

		// Each ray shrinks to zero width over a random 0.3 to 1 seconds, starting with the
		// starburst fades once the 0.3 s scale-up ends.
		for(int i=0; i<rays.Length; i++)
		{
			rays[i].localScale = Vector3.one;
			rays[i].DOScaleX(0, Random.Range(0.3f, 1f)).SetDelay(delay + 0.3f).SetEase(Ease.InOutCubic);
		}
	}
}
