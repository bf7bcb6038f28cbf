/*
 * After loading the environment, keeps its Cave Bats group so OnLevelEnd can stop them.
 */
using UnityEngine;

public class CaveScene : BaseScene
{
	protected CaveBatsGroup bats;
	
	private void OnLevelEnd()
	{
		if(bats != null) bats.StopEmit();
	}
	
	protected override void LoadEnvironment()
	{
		base.LoadEnvironment();
		
		bats = _asset.FindDeepChild("Cave Bats").GetComponent<CaveBatsGroup>();
	}
}
