using UnityEngine;

/*
 * ExitTreasures stores game rewards.
 * The ExitTreasures transform follows the Exit on the scene's game board pegboard.
 * Balloons wrap around the treasures.
 */
public class ExitTreasures : MonoBehaviour
{
	[SerializeField]
	private ExitTreasure[] treasures;

    private GameObject _bind;
	public GameObject bind
	{
		get
		{
			return _bind;
		}
		// Setting bind also activates it.
		private set
		{
			_bind = value;
			_bind.SetActive(true);
		}
	}

    /*
     * Loops through the array of rewards -- child transforms of the ExitTreasures --
     * and sets the treasure bind based on the corresponding reward type.
     */
	public void SetTreasure(TreasureType type)
	{
		// The matching reward is activated and the rest are hidden; with no match, all are hidden
		// and bind keeps its old value.
		foreach (ExitTreasure treasure in treasures)
		{
			if (treasure.type == type)
			{
				bind = treasure.bind;
			}
			else
			{
				treasure.bind.SetActive(false);
			}
		}
	}
	
	[System.Serializable]
	class ExitTreasure
	{
		public GameObject bind;
		public TreasureType type;
	}
	
	public enum TreasureType
	{
		Gem,
		SuperGem,
		MapPiece,
		Artifact_0,
		Artifact_1,
		Artifact_2,
		Artifact_3,
		Artifact_4,
		Artifact_5
	}
}
