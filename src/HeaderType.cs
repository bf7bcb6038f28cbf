// Parts of the header to show, combined as flags.
[System.Flags]
public enum HeaderType
{
	None = 0,
	Back = 1 << 0,
	Keys = 1 << 1,
	Coins = 1 << 2,
	Orbs = 1 << 3,
	Settings = 1 << 4,
	PSN = 1 << 5,
	UnlockCardHeader = 1 << 6,
	PuzzlePrizeHeader = 1 << 7
}
