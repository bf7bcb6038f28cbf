/*
 * On start, shows one randomly chosen silhouette and hides every other; an empty array changes
 * nothing.
 */
using UnityEngine;

public class ForegroundSilhouette : MonoBehaviour
{
    public Transform[] silhouettes;

    void Start()
    {
		SelectSilhouette();
	}
	
	void SelectSilhouette()
	{
		int pos = Random.Range(0, silhouettes.Length);
		for(int i=0; i<silhouettes.Length; i++)
		{
			silhouettes[i].gameObject.SetActive(i == pos);
		}
	}
}
