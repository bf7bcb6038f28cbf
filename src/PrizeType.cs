// Kind of prize model; the number is kept on prize prefabs.
public enum PrizeType
{
	MapPiece,
	TreasureReward,
	Artifact,
	ChapterReward,
	Orb
}
