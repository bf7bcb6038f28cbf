// The game's scenes rebuilt in code: on each scene load, the objects that scene held, each a blank GameObject carrying the game's own components.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PathologicalGames;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Builds each scene's objects in code whenever the scene manager reports a load. s_Roots and
/// s_Placed describe only the scene being built and are shared by every builder below, so one Build
/// must finish before the next one begins.
/// </summary>
public static class Scenes
{
	// The first scene in the build: it holds AndroidObbDownloader, which loads "Start"; that scene's
	// manager records itself as the initial scene and loads "Application" (BaseManager.LoadApplication).
	public const string First = "Launcher";

	/// <summary>
	/// These are the top-level objects of the current scene. Root creates each one inactive, and
	/// Build activates them in the order they were added.
	/// </summary>
	static readonly List<GameObject> s_Roots = new List<GameObject>();
	/// <summary>
	/// These are the components placed in the current scene. During wiring, a null field of a game
	/// type takes the first entry of its type, so a field typed MainManager gets the manager placed
	/// here rather than a new blank object.
	/// </summary>
	static readonly List<Component> s_Placed = new List<Component>();
	/// <summary>
	/// This assembly is searched for StateMachineBehaviour subclasses and for types named after
	/// tile types and worlds, such as "CaveScene".
	/// </summary>
	static readonly Assembly Game = typeof(ApplicationManager).Assembly;

	// What the player's build does at launch: the scene list, the load callback, the first scene.
	public static void Boot(bool editor)
	{
		// Build has no case for "Empty" or "PLevelEditor". Loading either one clears both lists
		// and places nothing.
		var scenes = new List<string> { First, "Start", "Application", "Empty", "Main", "Puzzle", "LevelEditor" };
		if (editor) scenes.Add("PLevelEditor");
		EngineHost.ScenesInBuild = scenes;
		// The animator controllers' behaviours, as their assets held them.
		foreach (Type t in Game.GetTypes())
			if (typeof(StateMachineBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters) EngineHost.Behaviours[t] = Wiring.Behaviour(t);
		// Removing the handler before adding it keeps a second Boot from subscribing twice, which
		// would build every scene's objects twice on each load.
		SceneManager.sceneLoaded -= OnSceneLoaded;
		SceneManager.sceneLoaded += OnSceneLoaded;
		// This starts the chain that the First comment describes. The handler subscribed above
		// builds each scene as it loads.
		SceneManager.LoadScene(First);
	}

	public static void OnSceneLoaded(Scene scene, LoadSceneMode mode) { Build(scene.name); }

	// Builds a scene's objects inactive, wires them as the inspector did, then wakes them in order.
	public static void Build(string name)
	{
		// Clearing drops the previous scene's roots and components, so no field in this scene is
		// wired to an object from the last one.
		s_Roots.Clear();
		s_Placed.Clear();
		switch (name)
		{
			case First: BuildLauncher(); break;
			case "Start": Place<BaseManager>(Root("StartManager")).currentScene = ApplicationGlobals.SceneType.Start; break;
			case "Application": BuildApplication(); break;
			case "Main": BuildMain(); break;
			case "Puzzle": BuildPuzzle(); break;
			case "LevelEditor": BuildLevelEditor(); break;
		}
		// Each GameObject is wired once, even when several components sit on it; the application
		// root carries seven. Depth 0 lets fields be filled down to Wiring's MaxDepth.
		foreach (GameObject go in s_Placed.ConvertAll(c => c.gameObject).Distinct()) Wiring.WireObject(go, s_Placed, 0);
		// Roots wake only after all the wiring. If waking a root loads another scene, the nested
		// Build clears s_Roots, and iterating over a copy keeps this loop valid.
		foreach (GameObject r in s_Roots.ToArray()) r.SetActive(true);
	}

	static void BuildLauncher()
	{
		// This is set before wiring. Fill replaces only null strings, so "Start" survives.
		Place<AndroidObbDownloader>(Root("AndroidObbDownloader")).nextScene = "Start";
	}

	static void BuildApplication()
	{
		// Pool activates its own object, so this pool wakes before any root. It is then moved
		// under the manager root, keeping its local transform.
		GameObject pool = Pool("Application", true, Item("FAQ Item", typeof(FAQItem)), Item("Store Upgrade Item Vertical", typeof(StoreUpgradeItem)));
		GameObject app = Root("ApplicationManager");
		pool.transform.SetParent(app.transform, false);
		Place<ApplicationManager>(app);
		Place<AnalyticsManager>(app);
		Place<AWSManager>(app);
		Place<ResourceManager>(app);
		Place<IAPManager>(app);
		Place<NotificationManager>(app);
		// This loads eleven sprites by name from "Sprites/". The wiring keeps an array that
		// already has entries.
		Place<LibraryAssets>(app).spritesReference = Array.ConvertAll(new[] { "btn-icon-orbs", "btn-icon-coins", "icon-lrg-music-on", "icon-lrg-music-off",
			"icon-lrg-sound-on", "icon-lrg-sound-off", "current-puzzle-highlight", "level-played", "level-default",
			"level-editor-piece-border-piece", "level-editor-piece-border-item" }, s => Resources.Load<Sprite>("Sprites/" + s));
		// These children get plain Transforms, because the manager root has no RectTransform.
		Place<AudioController>(Child(app, "Audio Controller"));
		Place<Camera>(Child(app, "UI Camera"));
		// Each of the sixteen screens becomes a child named after its type and is added to
		// ScreenManager.screens in this order.
		UI<ApplicationUI>(app, typeof(HeaderScreen), typeof(FooterScreen), typeof(MainMenuOverlay), typeof(SceneLoaderOverlay), typeof(LoaderOverlay),
			typeof(InitialLoaderOverlay), typeof(ProcessingPurchaseOverlay), typeof(OrbStoreOverlay), typeof(LeaveAppOverlay), typeof(CreditsOverlay),
			typeof(LegalOverlay), typeof(FAQOverlay), typeof(PuzzleHelpOverlay), typeof(HelpOverlay), typeof(DebugOverlay), typeof(DialogueOverlay));
	}

	static void BuildMain()
	{
		Pool("Main", true, Item("Chapter Item", typeof(ChapterItem)), Item("Level Select Item", typeof(LevelSelectItem)), Item("Line Arrow", typeof(UnityEngine.UI.Image)),
			Item("Map Illustration Item", typeof(MapIllustrationItem)), Item("Store Upgrade Item", typeof(StoreUpgradeItem)),
			Item("Store Upgrade Item Vertical", typeof(StoreUpgradeItem)), Item("Store Costume Item", typeof(StoreCostumeItem)),
			Item("Card Item 3D", typeof(CardItem3D)), Item("NewsItem", typeof(NewsItem)));
		// PlayerUI brings a "Model" child with an Animator, through Wiring's Named table.
		foreach (string costume in Costumes) Asset("Home Costumes/" + costume + " Home", false, typeof(PlayerUI));
		GameObject manager = Manager<MainManager>(ApplicationGlobals.SceneType.Main);
		Place<DialogueManager>(manager);
		UI<MainUI>(manager, typeof(HomeScreen), typeof(ChapterSelectScreen), typeof(LevelSelectScreen), typeof(EmptyScreen), typeof(NewsOverlay),
			typeof(RewardsScreen), typeof(SullyRewardChestScreen), typeof(MomentsScreen), typeof(Uncharted4RewardsScreen), typeof(PushConfirmationOverlay),
			typeof(StoreUpgradeScreen), typeof(ChapterArtifactOverlay), typeof(PuzzleOverlay));
	}

	static void BuildLevelEditor()
	{
		Pool("LevelEditor", true, Item("Piece Select Item", typeof(LevelPieceSelectItem)), Item("Piece Board Item", typeof(LevelPieceBoardItem)));
		GameObject manager = Manager<LevelEditorManager>(ApplicationGlobals.SceneType.LevelEditor);
		UI<LevelEditorUI>(manager, typeof(LevelHomeScreen), typeof(LevelCreateScreen), typeof(LevelEditScreen), typeof(LevelSettingsOverlay));
		// The edit screen's attack directions: a cell per direction flag.
		var edit = (LevelEditScreen)s_Placed.Find(c => c is LevelEditScreen);
		// This component is added with Wiring.Add rather than Place, so it never answers other
		// fields of its type. Build's wiring still reaches it because it sits under a placed
		// object.
		edit.attackDirections = (LevelAttackDirections)Wiring.Add(Child(edit.gameObject, "attackDirections"), typeof(LevelAttackDirections));
		// One child is made per direction flag except None, named after the flag. A new enum value
		// gets its own cell without any change here.
		foreach (BaseTrap.EnemyAttackDirection d in Enum.GetValues(typeof(BaseTrap.EnemyAttackDirection)))
			if (d != BaseTrap.EnemyAttackDirection.None) ((LevelAttackDirectionItem)Wiring.Add(Child(edit.attackDirections.gameObject, d.ToString()), typeof(LevelAttackDirectionItem))).direction = d;
	}

	static void BuildPuzzle()
	{
		var items = new List<KeyValuePair<string, Type[]>>
		{
			Item("Tile", typeof(PuzzleTile)), Item("Floating Treasure", typeof(FloatingTreasure)), Item("Floating Orb", typeof(FloatingOrb)),
			Item("Symbol", typeof(PuzzleSymbol)), Item("Input Target", typeof(BoxCollider)), Item("Reveal Smoke", typeof(RevealSmoke)),
			Item("Revive Smoke", typeof(ReviveSmoke)), Item("ResolveOrb", typeof(ResolveOrb)), Item("ResolveParticles", typeof(ParticleSystem)),
		};
		// One path-dot prefab is made per world, for example "Path Dot Cave".
		foreach (World w in Worlds) items.Add(Item("Path Dot " + w, typeof(MeshRenderer)));
		// Passing false means the puzzle prefabs get no RectTransform.
		Pool("PuzzleGame", false, items.ToArray());
		// The input target: a flat box over the board's plane that taps raycast onto.
		GameObject target = Resources.Load<GameObject>("Pools/PuzzleGame/Input Target");
		// This relies on Pool having run first, since Pool added the BoxCollider found below. The
		// collider becomes a flat 100×100 plane with zero height.
		target.layer = LayerMask.NameToLayer("Input");
		target.GetComponent<BoxCollider>().size = new Vector3(100f, 0f, 100f);
		foreach (World w in Worlds) Location(w);
		// Player brings the Model/DrakeAnimator and Flashlight children through the Named table.
		foreach (string costume in Costumes) Asset("Costumes/" + costume, false, typeof(Player), typeof(PlayerArmor));
		Asset("Environment/Sully Intro", false, typeof(SullyIntroSequence), typeof(Animator));
		Asset("Environment/Cave/Cave Lantern", false);
		foreach (string size in new[] { "Small", "Medium", "Large" })
		{
			GameObject board = Asset("Environment/Cave/Cave " + size + " Board", false);
			// The board prefab is kept per path, so a later Puzzle load would find "Cave Bats"
			// already there. The check stops it from being added twice.
			if (board.transform.Find("Cave Bats") != null) continue;
			Wiring.Add(Child(board, "Cave Bats"), typeof(CaveBatsGroup));
			// The board is wired again because the Asset call wired it before the bats child
			// existed.
			Wiring.WireObject(board, null, 0);
		}
		// Each chapter's map prefab holds a slot per map piece of that chapter.
		for (int i = 0; i < 6; i++)
		{
			GameObject map = Resources.Load<GameObject>("UI/Map Piece Chapter " + i);
			// The component is added only once. The array length is the chapter's PieceCount: four
			// pieces give four null slots, which the Asset call fills with new children named
			// "mapPieces 0" through "mapPieces 3".
			if (map.GetComponent<PuzzlePrizeMapChapter>() == null) map.AddComponent<PuzzlePrizeMapChapter>().mapPieces = new UnityEngine.UI.Image[LocalData.GetChapter(i).PieceCount];
			Asset("UI/Map Piece Chapter " + i, true);
		}
		GameObject manager = Manager<PuzzleManager>(ApplicationGlobals.SceneType.Puzzle);
		GameObject camera = Child(manager, "Main Camera");
		camera.tag = "MainCamera";
		// The camera sits 20 units up and 7 back, pitched 72° down toward the board; PuzzleCamera
		// adds Camera and FlareLayer beside it.
		camera.transform.position = new Vector3(0f, 20f, -7f);
		camera.transform.rotation = Quaternion.Euler(72f, 0f, 0f);
		Place<PuzzleCamera>(camera);
		UI<PuzzleUI>(manager, typeof(PuzzleHeaderScreen), typeof(PuzzleFooterScreen), typeof(PuzzleHelpDialogOverlay), typeof(PuzzlePauseOverlay),
			typeof(PuzzleReviveScreen), typeof(PuzzleTutorialScreen), typeof(PuzzleHintOverlay), typeof(PuzzleCompleteOverlay), typeof(PuzzlePrizeOverlay),
			typeof(PuzzleOverlay), typeof(PSNOverlay));
		// Each puzzle sub-manager gets its own child named after its type. Placing them lets
		// fields of these types anywhere in the scene resolve to them.
		foreach (Type t in new[] { typeof(PuzzleLocationsManager), typeof(PuzzleEnvironmentManager), typeof(PuzzleEffectsManager), typeof(PuzzleTilesManager),
			typeof(PuzzleEntitiesManager), typeof(PuzzleTurnManager), typeof(SpotlightManager), typeof(DialogueManager) })
			Place(Child(manager, t.Name), t);
	}

	static readonly string[] Costumes = { "Nate", "Nate U2", "Nate U3", "Nate U4", "Mime", "Mocap", "Pirate", "Classy", "Nate Concept", "Armored" };
	static readonly World[] Worlds = { World.Madagascar, World.Scotland, World.Island, World.Cave, World.MadagascarDark, World.IslandDark };

	// "Location <World>": one location with a prefab per piece type that has an entity, its effects, environment and references.
	static void Location(World w)
	{
		// The dark worlds' enum names become two words. For example, MadagascarDark gives
		// "Madagascar Dark", so dir is "Location Madagascar Dark/".
		string world = w == World.MadagascarDark ? "Madagascar Dark" : w == World.IslandDark ? "Island Dark" : w.ToString(), dir = "Location " + world + "/";
		var locations = Resources.Load<PuzzleLocations>("Location " + world);
		FieldInfo list = typeof(PuzzleLocations).GetField("_locations", BindingFlags.Instance | BindingFlags.NonPublic);
		// A non-null private list means an earlier Puzzle load already filled this asset, so each
		// asset is built once.
		if (list.GetValue(locations) != null) return;
		var location = new PuzzleLocation();
		var categories = new List<PuzzleLocationCategory>();
		foreach (PuzzleTileType type in Enum.GetValues(typeof(PuzzleTileType)))
		{
			Type entity = Game.GetType(type.ToString());
			// Only tile types that are also game types deriving from PuzzleEntity get a category;
			// all others are skipped.
			if (entity == null || !typeof(PuzzleEntity).IsAssignableFrom(entity)) continue;
			// A wall picks its asset by index (seven shapes).
			var assets = new List<PuzzleLocationAsset>();
			// A wall loads "Wall Model", then "Wall Model 1" through "Wall Model 6". Every other
			// type loads a single model.
			for (int i = 0; i < (type == PuzzleTileType.Wall ? 7 : 1); i++)
			{
				string model = dir + type + " Model" + (i > 0 ? " " + i : "");
				// The named parts are added before Asset wires the model, so they exist when its
				// components look them up.
				Parts(Resources.Load<GameObject>(model), type);
				assets.Add(new PuzzleLocationAsset());
				Set(assets[i], "_model", Asset(model, false, typeof(AssetModelDefinition)).transform);
			}
			// This uses a game type named "<type>Animator" when one exists. Otherwise it falls
			// back to the animator for the entity's family.
			Type animator = Game.GetType(type + "Animator") ?? (typeof(BaseTrigger).IsAssignableFrom(entity) ? typeof(BaseTriggerAnimator)
				: typeof(BaseMachine).IsAssignableFrom(entity) ? typeof(BaseMachineAnimator) : typeof(EntityAnimator));
			var category = new PuzzleLocationCategory();
			Set(category, "_type", type);
			Set(category, "_prefab", Asset(dir + type, false, entity, animator).transform);
			Set(category, "_assets", assets);
			categories.Add(category);
		}
		var effects = new List<PuzzleLocationEffect>();
		foreach (PuzzleLocation.Effect type in Enum.GetValues(typeof(PuzzleLocation.Effect)))
		{
			Type t = type == PuzzleLocation.Effect.ExplosiveExplosion ? typeof(ExplosiveSimple) : type == PuzzleLocation.Effect.WallExplosion ? typeof(ExplosiveChunks)
				: type == PuzzleLocation.Effect.PlayerArmor ? typeof(PlayerArmorEffect) : typeof(PuzzleParticleEffect);
			var effect = new PuzzleLocationEffect();
			Set(effect, "_type", type);
			// Asset adds t only when it is missing, so GetComponent finds it in either case.
			Set(effect, "_effect", Asset(dir + type + " Effect", false, t).GetComponent(t));
			effects.Add(effect);
		}
		GameObject env = Asset(dir + "Environment", false, typeof(SceneFog));
		// The world name picks the types. For example, World.Cave puts CaveScene on the "Scene"
		// child and CaveEnvironment on the environment object.
		var scene = (BaseScene)Wiring.Add(Child(env, "Scene"), Game.GetType(w + "Scene"));
		scene.world = w;
		var environment = (BaseEnvironment)Wiring.Add(env, Game.GetType(w + "Environment"));
		environment.scene = scene;
		// The only candidate here is the scene, so the environment's game-typed fields resolve to
		// it.
		Wiring.Wire(environment, new List<Component> { scene }, 1);
		var stack = Asset(dir + "Stack", false);
		Child(stack, "StackBase");
		Child(stack, "StackTop").AddComponent<MeshRenderer>();
		var envRef = new PuzzleLocationEnvironment();
		Set(envRef, "_environment", environment);
		var references = new PuzzleLocationReferences();
		Set(references, "_stack", stack.transform);
		Set(references, "_dartBullet", Asset(dir + "Dart Bullet", false, typeof(MeshRenderer)).transform);
		// Only the first word is parsed, so "Island Dark" maps to the Island value.
		Set(location, "_location", (PuzzleLocationsManager.Location)Enum.Parse(typeof(PuzzleLocationsManager.Location), world.Split(' ')[0]));
		Set(location, "_categories", categories);
		Set(location, "_effects", effects);
		Set(location, "_environment", envRef);
		Set(location, "_references", references);
		// The list is stored last, so the null check above passes only until a location is fully
		// built.
		list.SetValue(locations, new List<PuzzleLocation> { location });
	}

	// The parts the code finds on a piece's model by name or component; the dart trap's attack angles face its four sides.
	static void Parts(GameObject model, PuzzleTileType type)
	{
		// Types not listed here get no named children.
		string[] names = type == PuzzleTileType.Wall ? new[] { "Slab0", "Slab1", "Slab2", "Slab3" } : type == PuzzleTileType.Toggle ? new[] { "Disk" }
			: type == PuzzleTileType.Stone ? new[] { "Handle" } : type == PuzzleTileType.Gong ? new[] { "Root" } : new string[0];
		foreach (string n in names) Child(model, n);
		if (type == PuzzleTileType.FallingPath) Wiring.Add(model, typeof(FallingPathChunks));
		if (type != PuzzleTileType.DartTrap) return;
		GameObject attack = Child(Child(model, "RootMain"), "TrapAttack");
		attack.AddComponent<TrapAttack>();
		string[] sides = { "Up", "Right", "Down", "Left" };
		for (int i = 0; i < sides.Length; i++)
		{
			var angle = Child(attack, sides[i]).AddComponent<TrapAttackAngle>();
			// The direction is parsed from the side name. Each child is raised one unit and turned
			// i×90° about Y: Up 0°, Right 90°, Down 180°, Left 270°.
			angle.direction = (BaseTrap.EnemyAttackDirection)Enum.Parse(typeof(BaseTrap.EnemyAttackDirection), sides[i]);
			angle.transform.localPosition = Vector3.up;
			angle.transform.localRotation = Quaternion.Euler(0f, i * 90f, 0f);
		}
	}

	static void Set(object target, string field, object value)
	{
		// If the field is not found, GetField returns null and SetValue throws.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	// ---- building blocks ----

	static GameObject Root(string name)
	{
		var go = new GameObject(name);
		// An inactive root keeps its components asleep until Build has wired them.
		go.SetActive(false);
		s_Roots.Add(go);
		return go;
	}

	/// <summary>
	/// A child gets a RectTransform only when its parent has one, which keeps UI hierarchies
	/// rect-based.
	/// </summary>
	static GameObject Child(GameObject parent, string name) { return Wiring.Child(parent.transform, name, parent.transform is RectTransform); }

	static T Place<T>(GameObject go) where T : Component { return (T)Place(go, typeof(T)); }

	static Component Place(GameObject go, Type t)
	{
		Component c = Wiring.Add(go, t);
		// Recording the component makes it a wiring target and gives it its place in Build's
		// wiring order.
		s_Placed.Add(c);
		return c;
	}

	static GameObject Manager<T>(ApplicationGlobals.SceneType scene) where T : BaseManager
	{
		GameObject go = Root(typeof(T).Name);
		// This scene type is set before wiring and is non-null, so the wiring leaves it as is.
		Place<T>(go).currentScene = scene;
		return go;
	}

	// The scene's UI canvas under its manager: ScreenManager (started first) with one child per screen.
	static void UI<T>(GameObject parent, params Type[] screens) where T : BaseUI
	{
		GameObject go = Wiring.Child(parent.transform, typeof(T).Name, true);
		ScreenManager manager = Place<ScreenManager>(go);
		Place<T>(go).screenManager = manager;
		// This replaces any earlier list, so the screens are exactly those given, in the order
		// given.
		manager.screens = new List<BaseScreen>();
		foreach (Type t in screens) manager.screens.Add((BaseScreen)Place(Wiring.Child(go.transform, t.Name, true), t));
	}

	static KeyValuePair<string, Type[]> Item(string name, params Type[] types) { return new KeyValuePair<string, Type[]>(name, types); }

	// A SpawnPool named name with its prefabs (assets named as the code spawns them), awake before the scene's other objects.
	static GameObject Pool(string name, bool ui, params KeyValuePair<string, Type[]>[] prefabs)
	{
		var go = new GameObject(name + " Pool");
		go.SetActive(false);
		var pool = go.AddComponent<SpawnPool>();
		pool.poolName = name;
		// Each prefab is loaded from "Pools/<name>/<item>", for example "Pools/Main/Chapter Item".
		foreach (var p in prefabs) pool.CreatePrefabPool(new PrefabPool(Asset("Pools/" + name + "/" + p.Key, ui, p.Value).transform));
		// The pool is never placed, so Build neither wires nor reactivates it. It is active before
		// any root wakes.
		go.SetActive(true);
		return go;
	}

	// A prefab (Resources asset, cached per path) carrying the given components, wired like a scene object.
	public static GameObject Asset(string path, bool ui, params Type[] types)
	{
		GameObject go = Resources.Load<GameObject>(path);
		// A RectTransform is added on every call with ui true, even when the prefab was loaded
		// before.
		if (ui) go.AddComponent<RectTransform>();
		// Components are added only when missing, so repeated calls on one path don't duplicate
		// them.
		foreach (Type t in types) if (go.GetComponent(t) == null) Wiring.Add(go, t);
		// Passing null for placed keeps references inside the prefab rather than pointing into the
		// scene.
		Wiring.WireObject(go, null, 0);
		return go;
	}
}
