/*
 * Checks that every shipped level string in Chapters.json, parsed and written back, comes out
 * unchanged.
 */
using System.IO;
using System.Linq;
using SimpleJSON;
using Xunit;

// The level string (Level.levelData, editor files, revive snapshots) read and written by PuzzleLevelData.
public class LevelDataTests
{
	static string[] ShippedLevels()
	{
		JSONNode chapters = JSON.Parse(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources", "Data", "Chapters.json")));
		// Range(1, Count - 1) skips entry 0 of the chapter list and of each chapter: with Count 5
		// it yields indices 1 to 4.
		return Enumerable.Range(1, chapters.Count - 1).SelectMany(c => Enumerable.Range(1, chapters[c].Count - 1).Select(l => (string)chapters[c][l]["levelData"])).ToArray();
	}

	[Fact]
	public void EveryShippedLevelRoundTrips()
	{
		foreach (string level in ShippedLevels())
		{
			PuzzleLevelData data = new PuzzleLevelData(level);
			Assert.Equal(level, data.ConvertToString());
		}
	}
}
