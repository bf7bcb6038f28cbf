using UnityEngine;

using Malee.Hive.Attributes;

[RequireComponent(typeof(MeshCombine))]
public abstract class Decals : MonoBehaviour {
	[System.Serializable]
	protected class DecalGroup
	{
		public string name;
		public MeshFilter[] decals;
	}

	#region Serializable Fields
	/// <summary>
	/// Higher strength picks a later group. With 3 groups, a strength of 0.5 gives group index 1.
	/// </summary>
	[Help("Order from smallest to largest")]
	[SerializeField]
	protected DecalGroup[] groups;

	[SerializeField]
	protected string id = "Decals";

	[SerializeField]
	[Range(-1, 1)]
	protected float strengthOverride = -1;
	#endregion

	#region Private Variables
	private MeshCombine combiner;
	private int maxGroupDecals;
	#endregion

	#region Public Properties
	public int DecalType { get; private set; }
	public bool HasDecal { get { return DecalType >= 0; } }
	public MeshFilter combinedMesh { get; private set; }
	public Renderer combinedMeshRenderer { get; private set; }
	#endregion

	#region Built In Methods
	protected virtual void Awake ()
	{
		combiner = GetComponent<MeshCombine>();
		DecalType = -1;
		maxGroupDecals = GetMaxGroupDecals(groups);
	}
	#endregion

	#region Public Methods
	public virtual void ApplyDecals(PuzzleCoordinate coordinate)
	{
		//Hide all decals
		HideAll(groups);

		//Get the strength of the decal at the location
		float strength = strengthOverride < 0 ? PuzzleLocationsManager.instance.decals.GetStrengthAt(coordinate) : strengthOverride;

		//Specify that we have no mesh decal
		int decals = 0;
		DecalType = -1;

		if(strength > 0)
		{
			//Figure out the group of the pillar
			int groupIndex = Mathf.RoundToInt(strength * (groups.Length-1));
			
			//Our group index is within range, int value must not be negative
			if(groupIndex >= 0 && groupIndex < groups.Length)
			{	
				//Get the decal type for this location
				DecalGroup group;
				int decalIndex;

				//Assign the type of decal
				DecalType = GetDecalType(groupIndex, out group, out decalIndex);

				//If less than 0, none are left for effect
				if(DecalType >= 0)
				{
					//Add decal 
					PuzzleLocationsManager.instance.decals.AddDecalType(id, DecalType);

					//Make the decal visible
					group.decals[decalIndex].gameObject.SetActive(true);
					decals++;
				}
			}
		}

		if(decals > 0)
		{
			//Combine all pillars together
			combinedMesh = combiner.Combine(createCollider : true, makeUnreadable : true, makeNoLongerReadable : true);
			combinedMesh.gameObject.layer = gameObject.layer;
			combinedMeshRenderer = combinedMesh.GetComponentInChildren<Renderer>();
		}
		else
		{
			// A location without a decal turns the whole object off.
			gameObject.SetActive(false);
		}
	}
	
	public void Highlight(MaterialPropertyBlock block)
	{
		if(combinedMeshRenderer)
		{
			combinedMeshRenderer.SetPropertyBlock(block);
		}
	}
	
	public void Unhighlight(MaterialPropertyBlock block)
	{
		if(combinedMeshRenderer)
		{
			combinedMeshRenderer.SetPropertyBlock(block);
		}
	}
	#endregion

	#region Protected Methods
	/// <summary>
	/// The id is groupIndex * maxGroupDecals + decalIndex. Taken ids move on to the next decal,
	/// then to the next group. Returns -1 when every group is taken. group and decalIndex are
	/// updated so that the caller shows the decal actually chosen.
	/// </summary>
	protected int GetDecalType(int groupIndex, out DecalGroup group, out int decalIndex)
	{
		//Get the group of type
		group = groups[groupIndex];

		//Get a deterministic random based off the groups of decals
		decalIndex = PuzzleLocationsManager.instance.decals.RandomRange(0, group.decals.Length);

		//Get the starting id number
		int configOffset = groupIndex * maxGroupDecals;

		//Start with this id as default
		int id = configOffset + decalIndex;

		int groupCycleCount = 0; 
		int decalCycleCount = 0;

		//If this id already exists
		while(PuzzleLocationsManager.instance.decals.DecalTypeExists(this.id, id))
		{
			//Increment decalCounter
			decalIndex = (decalIndex + 1) % group.decals.Length;
			decalCycleCount++;

			//We looped around on this decal group and need to create another config offset
			if(decalCycleCount >= group.decals.Length)
			{
				groupIndex = (groupIndex + 1) % groups.Length;
				groupCycleCount++;

				//We have hit max cycles for each, must be done
				if(groupCycleCount >= groups.Length)
				{
					Debug.LogWarning("No more "+this.id+" decals can be added! Consider adding more decal types or reducing decal perlin noise");
					return -1;
				}
				
				//Update group being referenced for this id
				group = groups[groupIndex];
				
				//Get an updated deterministic random based off the new decal group type
				decalIndex = PuzzleLocationsManager.instance.decals.RandomRange(0, group.decals.Length);
				
				//Update the decal config offset
				configOffset = groupIndex * maxGroupDecals;
				
				//We have cycled with this decal group
				decalCycleCount = 0;
			}
				
			id = configOffset + decalIndex;
		}

		return id;
	}

	protected int GetMaxGroupDecals(DecalGroup[] groups)
	{
		int max = 0;

		//Get length of decals in all groups
		foreach(var group in groups)
		{
			// Spacing of ten times the largest group keeps id ranges of different groups apart.
			// With at most 4 decals, group 2, decal 3 gives id 83.
			max = Mathf.Max(max, group.decals.Length * 10);
		}

		return max;
	}

	protected void HideAll(DecalGroup[] groups)
	{
		foreach(var group in groups)
		{
			foreach(var decal in group.decals)
			{
				decal.gameObject.SetActive(false);
			}
		}
	}
	#endregion
}
