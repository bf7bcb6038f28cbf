/*
 * Plays the child "Ripple" particle system at random intervals of 10 to 20 seconds, for as long as
 * the puddle object stays active.
 */
using UnityEngine;
using System.Collections;

public class PuzzlePuddle : GameBehaviour
{
    private ParticleSystem _ripple;

    void Start()
    {
        SetProperties();
        StartCoroutine(this.ExecuteRipple());
    }

    void SetProperties()
    {
        // Assumes a direct child named "Ripple" that has a `ParticleSystem`.
        this._ripple = this.transform.FindChild("Ripple").GetComponent<ParticleSystem>();
    }

    IEnumerator ExecuteRipple()
    {
        while (this.gameObject.activeSelf == true)
        {
            yield return new WaitForSeconds(Random.Range(10f, 20f));

            this._ripple.Play();
        }
    }
}
