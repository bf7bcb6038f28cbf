// Second name of PuzzleTileToken, which holds the values.
public static class PuzzleTokenType
{
	public const int None = PuzzleTileToken.NONE;
}
