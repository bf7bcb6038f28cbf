using System;
using System.IO;
using UnityEngine;
using Xunit;
using static BoardTests;

// Level editor: booted through the "PLevelEditor" switch, a level file loads into the edit screen and
// exports again through the file browser; text that is no level is rejected.
public class EditorTests : IDisposable
{
	public EditorTests()
	{
		Game.Fresh();
		Game.Boot(false, true);
		Game.Until(() => LevelEditorManager.instance != null && LevelEditorManager.instance.ui.screenManager.GetScreen<LevelHomeScreen>().isEnabled, 300);
	}

	// Editor mode and the preview strings are static: a later boot would reopen the edit screen or stay in the editor.
	public void Dispose()
	{
		ApplicationGlobals.isLevelEditor = false;
		LevelEditorGlobals.previewStringLevel = LevelEditorGlobals.editorStringLevel = string.Empty;
		Environment.SetEnvironmentVariable("FILE_BROWSER_PATH", null);
	}

	[Fact]
	public void LevelFileLoadsAndExportsAgain()
	{
		string level = Game.Level(1, 0).data, file = Path.Combine(Game.Folder, "level.txt"), saved = Path.Combine(Game.Folder, "saved.txt");
		File.WriteAllText(file, level);
		Environment.SetEnvironmentVariable("FILE_BROWSER_PATH", file);
		LevelEditorManager.instance.LoadBoardFromFile();
		Assert.Equal(level, LevelEditorGlobals.previewStringLevel);
		EngineHost.RunFrames(10);
		Assert.True(LevelEditorManager.instance.ui.screenManager.GetScreen<LevelEditScreen>().isEnabled);

		Environment.SetEnvironmentVariable("FILE_BROWSER_PATH", saved);
		LevelEditorManager.instance.ExportBoard();
		Assert.Equal(level, File.ReadAllText(saved));
	}

	// A palette piece fills only an empty cell of its own layer; the Path entry erases a cell.
	[Fact]
	public void PlacingFillsOnlyEmptyCellsAndPathErases()
	{
		LevelEditorManager.instance.LoadBoardFromString(Game.Level(1, 0).data);
		EngineHost.RunFrames(5);
		LevelPieceBoardItem cell = Cell(0, 5, false), exit = Cell(2, 0, false), itemCell = Cell(0, 5, true);
		Click(PuzzleTileType.Exit, cell);
		Click(PuzzleTileType.Hole, exit);
		Click(PuzzleTileType.Exit, itemCell);
		Assert.Equal(PuzzleTileType.Exit, cell.data.type);
		Assert.Equal(PuzzleTileType.Exit, exit.data.type);
		Assert.Equal(PuzzleTileType.Path, itemCell.data.type);
		Click(PuzzleTileType.Path, exit);
		Assert.Equal(PuzzleTileType.Path, exit.data.type);
	}

	// A dart trap placed, deselected with Space and selected shows the direction cells, which set its attack directions.
	[Fact]
	public void DartTrapDirectionsAreSet()
	{
		LevelEditorManager.instance.LoadBoardFromString(Game.Level(1, 0).data);
		EngineHost.RunFrames(5);
		LevelEditScreen edit = LevelEditorManager.instance.ui.screenManager.GetScreen<LevelEditScreen>();
		LevelPieceBoardItem trap = Cell(0, 5, false);
		Click(PuzzleTileType.DartTrap, trap);
		EngineHost.PressKey(KeyCode.Space);
		EngineHost.RunFrames(2);
		trap.OnPointerClick(null);
		LevelAttackDirectionItem[] cells = edit.attackDirections.GetComponentsInChildren<LevelAttackDirectionItem>();
		Assert.Equal(8, cells.Length);
		Array.Find(cells, c => c.direction == BaseTrap.EnemyAttackDirection.Up).OnPointerClick(null);
		Array.Find(cells, c => c.direction == BaseTrap.EnemyAttackDirection.Left).OnPointerClick(null);
		Assert.Equal(BaseTrap.EnemyAttackDirection.Up | BaseTrap.EnemyAttackDirection.Left, trap.data.attackDirection);
	}

	// A level made in the editor (walls of each shape, a gate linked to a toggle without its gong, the gong, a falling path)
	// previews with the P key and plays: the falling path gives way, the gong goes onto the toggle, and the shot toggle opens the gate.
	[Fact]
	public void EditorLevelWithWallsToggleGongAndFallingPathPlays()
	{
		LevelEditorManager.instance.LoadBoardFromString("0:2,5:12*2*2,0*1*0*0*0**0*0*0*0|1*10*0,1*0*0*0*0**0*0*0*0|2*10*0,2*0*0*0*0**2|3*10*0,3*0*0*0*0**4"
			+ "|4*10*0,4*0*0*0*0**6|25*11*4,1*1*0*0*0**0|27*7*4,3*0*0*0*0*4,1*1|16*4*2,4*0*0*0*0**0:22*17*3,4*0*0*0*0**0");
		EngineHost.RunFrames(5);
		EngineHost.PressKey(KeyCode.P);
		Game.Until(() => PuzzleManager.instance != null, 100);
		Ready();
		Walk(Tile(2, 5), Tile(2, 4));
		Tap(Tile(3, 4));
		Play<DrakePickupBehaviour>("PickupObject");
		Walk(Tile(2, 4), Tile(2, 3), Tile(3, 3));
		Assert.Equal(PuzzleTileType.Hole, Tile(2, 4).data.type);
		Tap(Tile(4, 3));
		Play<DrakeDropBehaviour>("DropObject");
		Assert.Equal(0, Tile(4, 3).assignedEntity.data.state);
		Tap(Tile(4, 3));
		Play<DrakeShootBehaviour>("FireGun");
		Assert.False(Tile(4, 1).assignedEntity.data.isActive);
	}

	static LevelPieceBoardItem Cell(int x, int y, bool item)
	{
		return LevelEditorManager.instance.ui.screenManager.GetScreen<LevelEditScreen>().boardPieces.Find(c => c.coordinate.x == x && c.coordinate.y == y && c.isItem == item);
	}

	static void Click(PuzzleTileType type, LevelPieceBoardItem cell)
	{
		Array.Find(UnityEngine.Object.FindObjectsOfType<LevelPieceSelectItem>(), p => p.data.type == type).OnPointerClick(null);
		cell.OnPointerClick(null);
	}

	// Linking from a switch, a click on a cell that takes no link ends the linking, so the next click links nothing to that cell.
	[Fact]
	public void ClickOffTheTargetsEndsLinking()
	{
		LevelEditorManager.instance.LoadBoardFromString(Game.Level(1, 0).data);
		EngineHost.RunFrames(5);
		Click(PuzzleTileType.Switch, Cell(0, 5, false));
		EngineHost.PressKey(KeyCode.Space);
		EngineHost.RunFrames(2);
		Cell(0, 5, false).OnPointerClick(null);
		LevelEditorManager.instance.ui.screenManager.GetScreen<LevelEditScreen>().linkButton.OnButtonClick();
		Cell(1, 5, false).OnPointerClick(null);
		Cell(2, 0, false).OnPointerClick(null);
		Assert.False(Cell(1, 5, false).data.HasLink());
	}

	[Fact]
	public void TextThatIsNoLevelIsRejected()
	{
		Assert.False(LevelEditorManager.instance.ValidateLevel("0:2,5:not a piece:"));
		Assert.True(LevelEditorManager.instance.ValidateLevel(Game.Level(0, 1).data));
	}
}
