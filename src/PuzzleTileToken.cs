// Token held by a board piece (PuzzleTileData.token): 0 none, 1 treasure, any other an orb.
public static class PuzzleTileToken
{
	public const int NONE = 0;
	public const int TREASURE = 1;
}
