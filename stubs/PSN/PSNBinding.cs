// Stands in for the PSN sign-in plug-in binding (PSNBinding): the sign-in service can't be reached here, so the player is never signed in.
using System;
using UnityEngine;

public class PSNBinding : MonoBehaviour
{
	static PSNBinding _instance;

	public static string signedInPSNId;

	public event Action OnSignIN;

	public static PSNBinding Instance
	{
		get
		{
			if (!_instance)
			{
				GameObject go = new GameObject("PSNBinding");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<PSNBinding>();
			}
			return _instance;
		}
	}

	// PlayerPrefs "serverToUse": 1 is the production server, anything else the integration server.
	public static void InitializePSN()
	{
		Debug.Log("[PSNBinding] Initialize (" + (PlayerPrefs.GetInt("serverToUse") == 1 ? "PROD" : "SP-INT") + "): sign-in service not available.");
		signedInPSNId = null;
	}

	// The attempt fails: the id stays empty and the subscribers are told the sign-in state changed.
	public static void ConnectToPSNWithNewUser()
	{
		Debug.Log("[PSNBinding] Sign-in failed: service not available.");
		signedInPSNId = null;
		if (Instance.OnSignIN != null) Instance.OnSignIN();
	}

	public static void SignOut()
	{
		signedInPSNId = null;
		if (Instance.OnSignIN != null) Instance.OnSignIN();
	}

	public void TransferRewardToU4(int rewardId, string packName)
	{
		Debug.Log("[PSNBinding] Reward transfer refused (" + rewardId + ", " + packName + "): not signed in.");
	}
}
