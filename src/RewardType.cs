// What a reward gives; parsed from reward data by name and sent to the console account as the pack name.
public enum RewardType
{
	Coins,
	Orbs,
	Relics,
	GearBooster,
	HeavyWeaponBooster,
	MysticalsBooster,
	SidekicksBooster,
	Exclusive
}
