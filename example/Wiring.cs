// The inspector's part: fills the null serialized fields of the game's components with blank objects, as the scenes wired them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Wiring
{
	const int MaxDepth = 3;
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	static readonly Assembly Game = typeof(ApplicationManager).Assembly;

	// Components that a type looks up on its own GameObject (GetComponent), as its scene object carried them.
	static readonly Dictionary<Type, Type[]> Needs = new Dictionary<Type, Type[]>
	{
		{ typeof(BaseUI), new[] { typeof(Canvas), typeof(CanvasScaler) } },
		{ typeof(AnalyticsManager), new[] { typeof(GoogleAnalyticsV4) } },
		{ typeof(PuzzleCamera), new[] { typeof(Camera), typeof(FlareLayer) } },
		{ typeof(PuzzleTilesManager), new[] { typeof(PuzzleTilesInput), typeof(PuzzleTilesEvent), typeof(PuzzleTilesAnimation) } },
		{ typeof(PuzzleEntity), new[] { typeof(BoxCollider) } },
		{ typeof(PuzzleTile), new[] { typeof(BoxCollider) } },
		{ typeof(DialogueItem), new[] { typeof(CanvasGroup) } },
		{ typeof(LingoText), new[] { typeof(Text) } },
		{ typeof(MapIllustrationItem), new[] { typeof(Image) } },
		{ typeof(MomentsScreen), new[] { typeof(Calvano.UI.TouchUIPages) } },
		{ typeof(HomeIntroOverlay), new[] { typeof(Image) } },
		{ typeof(LevelSelectKey), new[] { typeof(MeshRenderer) } },
		{ typeof(Lightning), new[] { typeof(Light) } },
		{ typeof(OrbSmoke), new[] { typeof(ParticleSystem) } },
		{ typeof(PuzzleParticleEffect), new[] { typeof(ParticleSystem) } },
		{ typeof(CaveBats), new[] { typeof(ParticleSystem) } },
		{ typeof(PuzzleCompleteSequence), new[] { typeof(Animator) } },
		{ typeof(Decals), new[] { typeof(MeshCombine) } },
		{ typeof(DartTrapBullet), new[] { typeof(BoxCollider) } },
		{ typeof(DrakeAnimator), new[] { typeof(Animator) } },
		{ typeof(ParticleSystem), new[] { typeof(ParticleSystemRenderer) } },
		{ typeof(Calvano.UI.ResourceImage), new[] { typeof(RawImage) } },
		{ typeof(SullyRewardChestScreen), new[] { typeof(SullyRewardManager) } },
		{ typeof(PuzzleCameraIntroPath), new[] { typeof(Animation) } },
	};

	// Children that a type finds by name ("Name:Component").
	static readonly Dictionary<Type, string[]> Named = new Dictionary<Type, string[]>
	{
		{ typeof(CommonButton), new[] { "Background:Image", "Border:Image" } },
		{ typeof(SwitchComponent), new[] { "Background:Image", "Border:Image", "Middle:Image", "Label:Text" } },
		{ typeof(LabelButton), new[] { "Label:Text" } },
		{ typeof(IconButton), new[] { "Icon:Image" } },
		{ typeof(IconLabelButton), new[] { "Icon:Image", "Label:Text" } },
		{ typeof(PuzzleFog), new[] { "Clouds:MeshRenderer" } },
		{ typeof(PuzzlePuddle), new[] { "Ripple:ParticleSystem" } },
		{ typeof(DartTrapAnimator), new[] { "DartTrap:Animator" } },
		{ typeof(EntityAnimator), new[] { "Model:Animator" } },
		{ typeof(PlayerUI), new[] { "Model:Animator" } },
		{ typeof(Player), new[] { "Model:DrakeAnimator", "Flashlight:Light" } },
		{ typeof(DrakeAnimator), new[] { "Head:Transform", "Chest:Transform", "Hips:Transform" } },
		{ typeof(PlayerArmor), new[] { "Armor:Transform", "skirt:Transform" } },
		{ typeof(SullyRewardModel), new[] { "Model:Transform" } },
	};

	// Components the code looks up on the object a field points at ("Type.field" or "*.field").
	static readonly Dictionary<string, Type[]> FieldNeeds = new Dictionary<string, Type[]>
	{
		{ "*.scrollView", new[] { typeof(ScrollRect) } },
		{ "FAQOverlay.content", new[] { typeof(VerticalLayoutGroup) } },
		{ "SullyRewardChestScreen.chestPrefab", new[] { typeof(SullyRewardChestItem), typeof(Animator) } },
		{ "DartTrap.baseBullet", new[] { typeof(DartTrapBullet) } },
		{ "FloatingOrb.mesh", new[] { typeof(MeshRenderer) } },
	};

	// The layers the code raycasts and masks by, as the objects carrying these components sat on them (the last match wins).
	static readonly Dictionary<Type, string> Layers = new Dictionary<Type, string>
	{
		{ typeof(PuzzleTile), "Tile" }, { typeof(PuzzleEntity), "Entity" }, { typeof(IWalkableEntity), "EntityIgnoreDarts" },
	};

	// Concrete components for abstract field types.
	static readonly Dictionary<Type, Type> Concrete = new Dictionary<Type, Type>
	{
		{ typeof(Graphic), typeof(Image) }, { typeof(MaskableGraphic), typeof(Image) }, { typeof(Selectable), typeof(Button) },
		{ typeof(Collider), typeof(BoxCollider) }, { typeof(Renderer), typeof(MeshRenderer) },
	};

	// The reward cards pick their sprite by reward id: a slot for every id up to the highest in the data.
	static readonly int RewardIds = SimpleJSON.JSON.Parse(Resources.Load<TextAsset>("Data/Rewards").text).Childs.Max(r => r["rewardId"].AsInt) + 1;

	// Serialized arrays/lists the code indexes: "Type.field" -> the count it reads.
	static readonly Dictionary<string, int> Counts = new Dictionary<string, int>
	{
		{ "PuzzlePrizeTreasure.rewardSprites", RewardIds },
		{ "PuzzlePrizeRewardChapter.rewardSprites", RewardIds },
		{ "StoreUpgradeItem.itemImages", 3 },
		{ "CaveBatsGroup.batEmitters", 2 },
		{ "AssetModelDefinition.extraMeshes", 1 },
		{ "AssetModelDefinition.symbols", 1 },
		{ "PuzzleSymbol.types", PuzzleSymbol.MAX_SYMBOLS },
	};

	// Prefab fields the code Instantiates or spawns whose names don't end in "Prefab" ("Type.field").
	static readonly HashSet<string> Prefabs = new HashSet<string> { "StarburstEffect.effect", "DartTrap.baseBullet" };

	// Objects the scene held under another object of their owner, by the name the code finds them by ("Type.field" -> "field/Name").
	static readonly Dictionary<string, string> Under = new Dictionary<string, string>
	{
		{ "HeaderScreen.coinsIcon", "coins/Coins Icon" }, { "HeaderScreen.keysIcon", "keys/Keys Icon" },
	};

	// Engine components whose references the scenes set too (wired one level deep).
	static readonly HashSet<Type> Open = new HashSet<Type> { typeof(ScrollRect) };

	public static bool IsGame(Type t) { return t.Assembly == Game; }

	// Adds a component with what it needs beside it and the children it finds by name.
	public static Component Add(GameObject go, Type t)
	{
		if (Concrete.TryGetValue(t, out Type c)) t = c;
		Component comp = t == typeof(Transform) ? go.transform : t == typeof(RectTransform) ? go.AddComponent<RectTransform>() : go.GetComponent(t) ?? go.AddComponent(t);
		foreach (var n in Needs) if (n.Key.IsAssignableFrom(t)) foreach (Type x in n.Value) if (go.GetComponent(x) == null) Add(go, x);
		foreach (var l in Layers) if (l.Key.IsAssignableFrom(t)) go.layer = LayerMask.NameToLayer(l.Value);
		foreach (var n in Named)
			if (n.Key.IsAssignableFrom(t))
				foreach (string s in n.Value)
				{
					string[] p = s.Split(':');
					Transform ch = go.transform.Find(p[0]) ?? Child(go.transform, p[0], go.transform is RectTransform).transform;
					Add(ch.gameObject, Find(p[1]));
				}
		return comp;
	}

	static Type Find(string name)
	{
		return Type.GetType("UnityEngine." + name + ", Stubs") ?? Type.GetType("UnityEngine.UI." + name + ", Stubs") ?? Game.GetType(name);
	}

	public static GameObject Child(Transform parent, string name, bool ui)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		if (ui) go.AddComponent<RectTransform>();
		return go;
	}

	// Wires every component of an object; placed null means a prefab, whose references stay within itself.
	public static void WireObject(GameObject go, List<Component> placed, int depth)
	{
		var own = new List<Component>(go.GetComponentsInChildren<Component>(true));
		foreach (Component c in own) if (depth < MaxDepth || Open.Contains(c.GetType())) Wire(c, placed ?? own, depth);
	}

	// Fills every serialized field of a game component that the scene would have set.
	public static void Wire(Component c, List<Component> placed, int depth)
	{
		if (Open.Contains(c.GetType())) WireFields(c, c, placed, MaxDepth, c.GetType());
		else if (IsGame(c.GetType())) WireFields(c, c, placed, depth, null);
	}

	static void WireFields(object target, Component owner, List<Component> placed, int depth, Type open)
	{
		for (Type b = target.GetType(); b != null && (IsGame(b) || b == open); b = b.BaseType)
			foreach (FieldInfo f in b.GetFields(All))
			{
				if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
				bool hidden = f.IsDefined(typeof(HideInInspector), true);
				object v = f.GetValue(target), w = Fill(f.FieldType, v, b.Name + "." + f.Name, f.Name, owner, placed, depth, hidden);
				if (!ReferenceEquals(v, w)) f.SetValue(target, w);
			}
	}

	static object Fill(Type t, object v, string key, string name, Component owner, List<Component> placed, int depth, bool hidden)
	{
		if (t == typeof(string)) return v ?? "";
		if (typeof(UnityEngine.Object).IsAssignableFrom(t))
		{
			if (v != null || hidden) return v;
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) return Make(t, key, name, owner, placed, depth);
			if (t == typeof(Material))
			{
				// A blank material asset, with a shader as every material has.
				var m = Resources.Load<Material>("Assets/" + key);
				if (m.shader == null) m.shader = Shader.Find("Standard");
				return m;
			}
			if (!IsGame(t) || !typeof(ScriptableObject).IsAssignableFrom(t) || t.IsAbstract) return v;
			// A game asset (ScriptableObject): a placeholder per field, its own references filled as a prefab's.
			var so = (ScriptableObject)Resources.Load("Assets/" + key, t);
			WireFields(so, null, null, depth + 1, null);
			return so;
		}
		if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
		{
			Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
			Counts.TryGetValue(key, out int n);
			var list = (IList)v;
			List<Component> keyed = list == null || list.Count == 0 ? Keyed(key) : null;
			if (list == null || keyed != null || list.Count < n)
			{
				var items = new List<object>();
				foreach (object o in (IEnumerable)keyed ?? list ?? new object[0]) items.Add(o);
				while (items.Count < n) items.Add(null);
				list = t.IsArray ? Array.CreateInstance(e, items.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < items.Count; i++) if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
			}
			for (int i = 0; i < list.Count; i++)
				if (list[i] == null && typeof(UnityEngine.Object).IsAssignableFrom(e) && !typeof(Component).IsAssignableFrom(e) && e != typeof(GameObject))
					list[i] = Resources.Load("Assets/" + key + " " + i, e);
				else if (list[i] == null || e.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(e))
					list[i] = Fill(e, list[i], key, name + " " + i, owner, placed, depth, hidden);
			return list;
		}
		if (!t.IsClass || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || t.Namespace != null && t.Namespace.StartsWith("System")) return v;
		if (!t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("UnityEngine")) return v;
		if (v == null)
		{
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
			// A curve the inspector set: the plainest, linear from 0 to 1.
			v = t == typeof(AnimationCurve) ? AnimationCurve.Linear(0, 0, 1, 1) : Activator.CreateInstance(t, true);
		}
		if (depth < MaxDepth && IsGame(t)) WireFields(v, owner, placed, depth + 1, null);
		return v;
	}

	// Prefab lists the code searches by a key (prize type, chapter, exit reward): one prefab per key.
	static List<Component> Keyed(string key)
	{
		var l = new List<Component>();
		if (key == "PuzzlePrizeOverlay.prizePrefabs")
		{
			l.Add(Prize(key, typeof(PuzzlePrizeMapPiece), PrizeType.MapPiece, -1));
			l.Add(Prize(key, typeof(PuzzlePrizeTreasure), PrizeType.TreasureReward, -1));
			l.Add(Prize(key, typeof(PuzzlePrizeRewardChapter), PrizeType.ChapterReward, -1));
		}
		if (key == "PuzzlePrizeOverlay.prizePrefabs" || key == "ChapterArtifactOverlay.artifactPrefabs")
			for (int i = 0; i < 6; i++) l.Add(Prize(key, typeof(PuzzlePrizeModel), PrizeType.Artifact, i));
		else if (key == "Exit.treasurePrefabs")
			foreach (Level.ExitReward r in Enum.GetValues(typeof(Level.ExitReward)))
			{
				var treasure = (ExitTreasure)Prefab(key + " " + r, typeof(ExitTreasure));
				treasure.type = r;
				l.Add(treasure);
			}
		else if (l.Count == 0) return null;
		return l;
	}

	static PuzzlePrizeModel Prize(string key, Type t, PrizeType type, int chapter)
	{
		string path = key + " " + type + (chapter < 0 ? "" : " " + chapter);
		Resources.Load<GameObject>("Prefabs/" + path).AddComponent<RectTransform>();
		var p = (PuzzlePrizeModel)Prefab(path, t);
		p.type = type;
		p.chapter = chapter;
		// Every prize but the map piece can be shared; an artifact names itself by its chapter.
		p.shareable = type != PrizeType.MapPiece;
		if (type == PrizeType.Artifact)
		{
			p.nameKey = "puzzle_prize_artifact_name_0" + chapter;
			p.typeKey = "puzzle_prize_artifact_type";
		}
		return p;
	}

	// An animator controller's behaviour as its asset held it, its fields filled as a prefab's.
	public static StateMachineBehaviour Behaviour(Type t)
	{
		ScriptableObject b = ScriptableObject.CreateInstance(t);
		WireFields(b, null, null, 1, null);
		return (StateMachineBehaviour)b;
	}

	// A prefab asset carrying a component, wired within itself.
	public static Component Prefab(string path, Type t)
	{
		GameObject go = Resources.Load<GameObject>("Prefabs/" + path);
		Component c = go.GetComponent(t) ?? Add(go, t);
		WireObject(go, null, 1);
		return c;
	}

	// A scene object the field points at: a placed one of its type, a prefab asset, or a new blank child.
	static object Make(Type t, string key, string name, Component owner, List<Component> placed, int depth)
	{
		if (IsGame(t) && placed != null) foreach (Component p in placed) if (t.IsInstanceOfType(p)) return p;
		// A component the owner carries beside itself is the one its field named after that type points at (others, such as Drake's
		// journal Animator, are objects of their own).
		if (owner != null && string.Equals(name, t.Name, StringComparison.OrdinalIgnoreCase) && Needs.TryGetValue(owner.GetType(), out Type[] beside)
			&& Array.IndexOf(beside, t) >= 0) return owner.GetComponent(t);
		string type = key.Substring(0, key.LastIndexOf('.') + 1), field = key.Substring(type.Length);
		bool prefab = owner == null || field.EndsWith("Prefab") || field.EndsWith("Prefabs") || Prefabs.Contains(key);
		GameObject go;
		if (prefab)
		{
			go = Resources.Load<GameObject>("Prefabs/" + type + name);
			if (owner != null && owner.transform is RectTransform) go.AddComponent<RectTransform>();
		}
		else
		{
			Transform parent = owner.transform;
			if (Under.TryGetValue(key, out string path)) { parent = parent.Find(path.Remove(path.IndexOf('/'))); name = path.Substring(path.IndexOf('/') + 1); }
			go = Child(parent, name, owner.transform is RectTransform || typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(t) || t == typeof(RectTransform));
		}
		object r = t == typeof(GameObject) ? go : go.GetComponent(t) ?? Add(go, t);
		foreach (string k in new[] { key, "*." + field }) if (FieldNeeds.TryGetValue(k, out Type[] extra)) foreach (Type x in extra) Add(go, x);
		WireObject(go, prefab ? null : placed, depth + 1);
		return r;
	}
}
