using UnityEngine;
using Xunit;

// Play on live boards, with the pointer: taps and drags reach the tiles through the game's own raycasts; where
// the art would, the test carries Drake (root motion), fires his clips' events and ends his animator states.
public class BoardTests
{
	public static PuzzleTile Tile(int x, int y) { return PuzzleTilesManager.instance.GetTile(x, y); }
	static Player Drake { get { return PuzzleEntitiesManager.instance.player; } }
	static Vector2 Point(PuzzleTile t) { return Camera.main.WorldToScreenPoint(t.transform.position); }

	// Past the first-time flow and the level's help, until the player's turn.
	static void Start(int chapter, int level, Costume costume = Costume.Nate)
	{
		Game.Fresh(true, true);
		User.Instance.CompleteFTUE();
		User.Instance.costume = costume;
		LevelManager.SetCurrentLevel(Game.Level(chapter, level));
		ApplicationManager.instance.GotoScene(ApplicationGlobals.SceneType.Puzzle);
		Game.Until(() => PuzzleManager.instance != null && PuzzleManager.instance.puzzleUI.helpDialog.isEnabled, 300);
		PuzzleManager.instance.puzzleUI.helpDialog.OnContinueClick();
		Ready();
	}

	public static void Ready() { Game.Until(() => PuzzleTilesManager.instance.input.canMove && !PuzzleManager.instance.isPaused, 300); }

	// Draws the path from Drake's tile, then carries him along it tile by tile as his run clip would.
	public static void Walk(params PuzzleTile[] path)
	{
		EngineHost.PressPointer(Point(path[0]));
		EngineHost.RunFrames(6);
		foreach (PuzzleTile t in path) { EngineHost.MovePointer(Point(t)); EngineHost.RunFrame(); }
		EngineHost.ReleasePointer();
		EngineHost.RunFrame();
		foreach (PuzzleTile t in path) { Drake.transform.position = t.transform.position; EngineHost.RunFrames(10); }
	}

	public static void Tap(PuzzleTile t)
	{
		EngineHost.PressPointer(Point(t));
		EngineHost.RunFrame();
		EngineHost.ReleasePointer();
		EngineHost.RunFrames(2);
	}

	// Drake's animator as his controller runs an action: a pending turn ends, the clip's events fire, the action's state ends.
	public static void Play<T>(params string[] events) where T : StateMachineBehaviour
	{
		DrakeAnimator drake = Drake.animator;
		EngineHost.RunFrames(15);
		if (drake.animator.GetBool(drake.Settings.turn))
		{
			drake.animator.ResetTrigger(drake.Settings.turn);
			drake.GetBehaviour<DrakeTurnBehaviour>().OnStateExit(drake.animator, default(AnimatorStateInfo), 0);
		}
		foreach (string e in events) drake.OnAnimationEvent(e);
		drake.GetBehaviour<T>().OnStateExit(drake.animator, default(AnimatorStateInfo), 0);
		EngineHost.RunFrames(15);
	}

	// Chapter 0 level 2's dart trap shoots down column 0; after four moves, walking into it kills Drake and offers the revive,
	// which brings him back on the tile he came from.
	[Fact]
	public void DartKillsDrakeAndTheReviveScreenShows()
	{
		Start(0, 2);
		for (int i = 0; i < 4; i++) Walk(Tile(2, 5 - i % 2), Tile(2, 4 + i % 2));
		Walk(Tile(2, 5), Tile(1, 5), Tile(0, 5));
		Assert.True(Drake.IsDead(true));
		PuzzleReviveScreen revive = PuzzleManager.instance.puzzleUI.revive;
		Game.Until(() => revive.isEnabled, 100);
		// The revive, for an orb, carries him back over the board (his revive state, as the controller enters it) to his last tile.
		User.Instance.orbs = 1;
		EngineHost.RunFrames(15);
		revive.reviveButton.OnPointerClick(null);
		DrakeReviveBehaviour back = Drake.animator.GetBehaviour<DrakeReviveBehaviour>();
		back.OnStateEnter(Drake.animator.animator, default(AnimatorStateInfo), 0);
		EngineHost.RunFrames(120);
		back.OnStateMachineExit(Drake.animator.animator, 0);
		EngineHost.RunFrames(5);
		Assert.False(Drake.IsDead(true));
		Assert.Same(Tile(2, 5), Drake.currentTile);
		Assert.Equal(Tile(2, 5).transform.position.x, Drake.transform.position.x, 2);
	}

	// A tap on a barrel out of reach turns Drake to shoot it; the shot breaks it and clears its tile.
	[Fact]
	public void ShotDestroysAnExplosive()
	{
		Start(1, 3);
		var barrel = (Explosive)Tile(4, 4).assignedItem;
		Tap(Tile(4, 4));
		Play<DrakeShootBehaviour>("DrawGun", "FireGun", "HolsterGun");
		Assert.True(barrel.IsDestroyed());
		Game.Until(() => !Tile(4, 4).HasItem() && PuzzleTilesManager.instance.input.canMove, 60);
	}

	// A stone next to Drake is lifted by its handle and dropped on a free tile beside him.
	[Fact]
	public void StoneIsPickedUpAndDropped()
	{
		Start(1, 3);
		var stone = (Stone)Tile(1, 4).assignedItem;
		Walk(Tile(2, 5), Tile(1, 5));
		Tap(Tile(1, 4));
		Play<DrakePickupBehaviour>("PickupObject");
		Assert.Same(stone, Drake.carryingEntity);
		Tap(Tile(0, 5));
		Play<DrakeDropBehaviour>("PreDropObject", "DropObject");
		Assert.Null(Drake.carryingEntity);
		Assert.Same(stone, Tile(0, 5).assignedItem);
	}

	// Walking onto the orb's tile collects it (one orb more, the token gone) and the round goes on to the player's next turn.
	[Fact]
	public void OrbPickupCountsAndTheRoundGoesOn()
	{
		Start(0, 1);
		Walk(Tile(2, 5), Tile(1, 5), Tile(1, 4), Tile(1, 3), Tile(1, 2));
		Assert.Equal(1, User.Instance.orbs);
		Assert.Equal(PuzzleTileToken.NONE, Tile(1, 2).data.token);
		Ready();
	}

	// Chapter 1 level 1's spike trap strikes on every third round; the Armored costume takes the hit and Drake walks on.
	[Fact]
	public void ArmoredDrakeLosesHisArmourToASpikeAndPlaysOn()
	{
		Start(1, 1, Costume.Armored);
		Assert.True(Drake.hasArmor);
		Walk(Tile(2, 5), Tile(3, 5), Tile(4, 5), Tile(4, 4));
		Walk(Tile(4, 4), Tile(3, 4), Tile(2, 4), Tile(2, 3), Tile(3, 3), Tile(4, 3));
		Assert.False(Drake.hasArmor);
		Assert.False(Drake.IsDead(true));
		Assert.Equal(2, Tile(4, 3).assignedEntity.data.state);
		Ready();
		Walk(Tile(4, 3), Tile(4, 4));
		Assert.Equal(new PuzzleCoordinate(4, 4), Drake.coordinate);
	}

	// A press far from Drake after a tap on the exit (an entity, whose tap set the input's offset) reports the tile under the finger.
	[Fact]
	public void PressFarFromDrakeAfterTappingTheExitFollowsTheFinger()
	{
		Start(0, 2);
		Tap(Tile(2, 0));
		Ready();
		PuzzleTile seen = null;
		PuzzleTilesManager.instance.input.OnInputUpdate += t => seen = t;
		EngineHost.PressPointer(Point(Tile(0, 3)));
		EngineHost.RunFrame();
		EngineHost.MovePointer(Point(Tile(0, 3)));
		EngineHost.RunFrame();
		EngineHost.ReleasePointer();
		EngineHost.RunFrames(2);
		Assert.Same(Tile(0, 3), seen);
	}
}
