// The scene table: what each of the game's scenes holds, in place of Unity's scene files. A scene
// names its root objects and scripts and gives only the values its inspector set (which data
// source the battle reads, an array's length, a collider, a number); the engine's SceneBuilder
// wires every other reference by its one rule.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class SceneTable
{
	internal static readonly string[] Names = { "logo", "lobby", "game play", "tutorial 1", "tutorial 2", "testing" };

	static List<string> s_Inspector = new List<string>();

	/// <summary>Registers the scenes; inspector values from the command line ("Type.field=value") apply to every scene.</summary>
	public static void Register(List<string> inspector) {
		s_Inspector = inspector;
		Scenes.Register("logo", () => Finish(Logo(new SceneBuilder())));
		Scenes.Register("game play", () => Finish(GamePlay(new SceneBuilder(), typeof(LocalGamePlayPostman))));
		Scenes.Register("lobby", () => Finish(Lobby(new SceneBuilder())));
		Scenes.Register("tutorial 1", () => Finish(Tutorial(new SceneBuilder(), typeof(TutorialGameplay1), typeof(DCTutorial1), 0)));
		Scenes.Register("tutorial 2", () => Finish(Tutorial(new SceneBuilder(), typeof(TutorialGameplay2), typeof(DCTutorial2), 1)));
		Scenes.Register("testing", () => Finish(Testing(new SceneBuilder())));
	}

	static void Finish(SceneBuilder b) {
		foreach (string entry in s_Inspector) {
			int eq = entry.IndexOf('=');
			int dot = entry.IndexOf('.');
			Type type = typeof(GamePlayManager).Assembly.GetType(entry.Substring(0, dot));
			Component target = type == null ? null : b.Find(type);
			if (target == null) {
				Console.Error.WriteLine("No " + entry.Substring(0, dot) + " in this scene for " + entry);
				continue;
			}
			string member = entry.Substring(dot + 1, eq - dot - 1);
			string value = entry.Substring(eq + 1);
			System.Reflection.FieldInfo field = target.GetType().GetField(member);
			if (field != null && field.FieldType == typeof(string[])) b.Set(target, member, value.Split(','));
			else b.Set(target, member, value);
		}
		b.Finish();
	}

	/// <summary>
	/// The first scene: the logo, then the start prompt (once billing has answered), sign-in and
	/// the account dialogs. The reset buttons call the manager as the scene wired them.
	/// </summary>
	static SceneBuilder Logo(SceneBuilder b) {
		DialogController(UI(b));
		b.Root("DCIAPAndroid", typeof(DCIAPAndroid));
		b.Root("DCLocalization", typeof(DCLocalization));
		b.Root("InitEnvironment", typeof(InitEnvironment));

		LogoManager logo = b.Root("LogoManager", typeof(LogoManager)).GetComponent<LogoManager>();
		b.Set(logo, "clickHandler", b.Child(logo.gameObject, "screen", typeof(UIWidget), typeof(DCUIEventHandler)));
		GameObject start = b.Child(logo.gameObject, "start button", typeof(UISprite));
		Label(b, start, "logo_tap_to_start");
		start.SetActive(false);
		b.Set(logo, "startButton", start);
		b.Set(logo, "resetButton", Button(b, logo.gameObject, "reset button", logo.onClickResetButton));
		b.Set(logo, "clearBattledataButton", Button(b, logo.gameObject, "clear battle data button", logo.onClickClearBattleDataButton));
		return b;
	}

	static GameObject UI(SceneBuilder b) {
		GameObject ui = b.Root("UI Root", typeof(UIRoot));
		b.Child(ui, "Camera", typeof(Camera), typeof(UICamera));
		return ui;
	}

	/// <summary>The dialogs every scene shows: an instance of the dialog controller prefab, under the UI root.</summary>
	static void DialogController(GameObject ui) {
		Instance(DialogControllerPrefab, ui, "dialog controller");
	}

	/// <summary>An instance of the prefab at that Resources path, under parent.</summary>
	static GameObject Instance(string path, GameObject parent, string name) {
		GameObject o = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(path));
		o.name = name;
		o.transform.SetParent(parent.transform, false);
		return o;
	}

	const string DialogControllerPrefab = "Prefab/dialog controller";

	/// <summary>A label whose text is the localized key.</summary>
	static void Label(SceneBuilder b, GameObject parent, string key) {
		b.Set(b.Child(parent, "label", typeof(UILabel), typeof(DCLocalize)).GetComponent<DCLocalize>(), "key", key);
	}

	/// <summary>A button whose click calls the method the scene gave it.</summary>
	static GameObject Button(SceneBuilder b, GameObject parent, string name, EventDelegate.Callback onClick) {
		GameObject button = b.Child(parent, name, typeof(UIButton), typeof(UISprite), typeof(BoxCollider));
		if (onClick != null) EventDelegate.Set(button.GetComponent<UIButton>().onClick, onClick);
		return button;
	}

	/// <summary>The battle scene: the game manager and its controllers, reading from the given data source.</summary>
	static SceneBuilder GamePlay(SceneBuilder b, Type dataSource) {
		GameObject ui = UI(b);

		GameObject manager = b.Root("GamePlayManager", typeof(GamePlayManager), dataSource,
			typeof(GamePlayEventCenter), typeof(DeadFlow), typeof(SummonFlow));
		GamePlayManager gm = manager.GetComponent<GamePlayManager>();
		b.Set(gm, "dungeonDataPostman", manager.GetComponent(dataSource));
		b.Set(gm, "hero", b.Root("hero", typeof(DCPlayer)).GetComponent<DCPlayer>());
		b.Set(gm, "dungeon", b.Root("dungeon", typeof(DCPlayer)).GetComponent<DCPlayer>());
		b.Set(gm.hero, "heroBehaviorController", null);
		b.Set(gm.dungeon, "heroBehaviorController", null);

		GamePlayUIController uiController = b.Root("GamePlayUIController", typeof(GamePlayUIController)).GetComponent<GamePlayUIController>();
		b.Set(uiController, "passButton", b.Child(uiController.gameObject, "passButton", typeof(UISprite), typeof(BoxCollider), typeof(DCUIEventHandler)));
		b.Set(uiController, "skillIcons", SkillIcons(b, uiController, 3));
		b.Set(uiController, "tempFocus", b.Child(uiController.gameObject, "tempFocus", typeof(UIWidget), typeof(DCUIEventHandler)));
		b.Set(uiController, "battlefieldFrame", b.Child(uiController.gameObject, "battlefieldFrame", typeof(UIWidget)));
		// The top buttons (wired by the controller's Start) and the start button the redraw offer shows after "view battlefield".
		foreach (string name in new[] { "menuButton", "chestButton", "startButton" })
			b.Set(uiController, name, b.Child(uiController.gameObject, name, typeof(UIButton), typeof(UISprite), typeof(BoxCollider)));
		uiController.startButton.gameObject.SetActive(false);
		// Where the hand cards and leaders sit (the stack, four hand slots, two leaders).
		HandSlot(b, uiController, "THide", -420);
		for (int i = 0; i < 4; i++) HandSlot(b, uiController, "TChessman" + i, -300 + 140 * i);
		HandSlot(b, uiController, "THero0", 300);
		HandSlot(b, uiController, "THero1", 420);
		// Shown only while they play: the pass tip, the phase banners and the win and lose screens.
		foreach (string name in new[] { "passTip", "phaseBackground", "phaseCombat", "phaseCombatGlow", "phaseCombatWord", "phaseCombatWordGlow",
			"phasePhaseWord", "phasePhaseWordGlow", "phasePlayer", "phaseEnemy" })
			b.Set(uiController, name, Hidden(b, uiController.gameObject, name, typeof(UISprite)));
		b.Set(uiController, "winAnimation", Banner(b, uiController.gameObject, "winAnimation", typeof(WinAnimation), "stars", "stars2"));
		b.Set(uiController, "loseAnimation", Banner(b, uiController.gameObject, "loseAnimation", typeof(LoseAnimation)));
		b.Root("StepController", typeof(StepController));

		Battlefield bf = b.Root("Battlefield", typeof(Battlefield), typeof(UnitController), typeof(CastleController), typeof(ChestController)).GetComponent<Battlefield>();
		b.Set(bf, "columnNum", 5);
		b.Set(bf, "rowNum", 5);
		b.Set(bf, "widthOfCheck", 128f);
		b.Set(bf, "heightOfCheck", 128f);

		Details(b, ui);
		DialogController(ui);
		b.Root("GamePlayPrefabCenter", typeof(GamePlayPrefabCenter));
		DCResourcePool pool = b.Root("DCResourcePool", typeof(DCResourcePool)).GetComponent<DCResourcePool>();
		b.Set(pool, "initData", PoolData());
		return b;
	}

	/// <summary>A piece's detail panel under the UI root, hidden until it shows a piece; its back button takes taps.</summary>
	static void Details(SceneBuilder b, GameObject ui) {
		GameObject detail = Hidden(b, ui, "DetailPanel", typeof(DetailPanel));
		b.Child(detail, "backButtonSprite", typeof(UIWidget), typeof(DCUIEventHandler));
	}

	/// <summary>A child that starts inactive, for what the game shows only when it needs it.</summary>
	static GameObject Hidden(SceneBuilder b, GameObject parent, string name, params Type[] components) {
		GameObject go = b.Child(parent, name, components);
		go.SetActive(false);
		return go;
	}

	/// <summary>A marker the hand cards move to: its place is all the game reads.</summary>
	static void HandSlot(SceneBuilder b, GamePlayUIController uiController, string name, float x) {
		GameObject slot = b.Child(uiController.gameObject, name);
		slot.transform.localPosition = new Vector3(x, -420);
		b.Set(uiController, name, slot);
	}

	/// <summary>The win or lose screen: its parts (and three stars in each named star row) wait hidden until its animation shows them.</summary>
	static GameObject Banner(SceneBuilder b, GameObject parent, string name, Type type, params string[] starRows) {
		GameObject banner = Hidden(b, parent, name, type);
		Component animation = banner.GetComponent(type);
		b.Set(animation, "lightGroup", Hidden(b, banner, "lightGroup", typeof(LightAnimation)));
		foreach (string part in new[] { "mask", "caption", "line", "backing" })
			b.Set(animation, part, Hidden(b, banner, part, typeof(UISprite)));
		foreach (string row in starRows) {
			UISprite[] stars = new UISprite[3];
			for (int i = 0; i < stars.Length; i++) stars[i] = Hidden(b, banner, row + " " + (i + 1), typeof(UISprite)).GetComponent<UISprite>();
			b.Set(animation, row, stars);
		}
		return banner;
	}

	/// <summary>The skill dialog (hidden until a piece with several actions is tapped) and its icons, each taking its own taps.</summary>
	static SkillIcon[] SkillIcons(SceneBuilder b, GamePlayUIController uiController, int count) {
		GameObject dialog = b.Child(uiController.gameObject, "skillDialog", typeof(UISprite));
		dialog.SetActive(false);
		b.Set(uiController, "skillDialog", dialog);
		SkillIcon[] icons = new SkillIcon[count];
		for (int i = 0; i < count; i++) {
			GameObject icon = b.Child(dialog, "skill icon " + (i + 1), typeof(SkillIcon), typeof(UIButtonScale), typeof(DCUIEventHandler));
			icons[i] = icon.GetComponent<SkillIcon>();
			b.Set(icons[i], "eventHandler", icon);
		}
		return icons;
	}

	/// <summary>
	/// A scripted battle: the battle scene with its tutorial script, reading the tutorial's data
	/// source. The script's masks, colliders and finger are wired by the rule; its arrow carries the
	/// fade tween that the first tutorial takes off a copy of it.
	/// </summary>
	static SceneBuilder Tutorial(SceneBuilder b, Type dataSource, Type tutorial, int index) {
		GamePlay(b, dataSource);
		GameObject script = b.Root(tutorial.Name, tutorial);
		b.Set(script.GetComponent(tutorial), "tutorialIndex", index);
		b.Set(script.GetComponent(tutorial), "arrow", b.Child(script, "arrow", typeof(UISprite), typeof(TweenAlpha)));
		return b;
	}

	/// <summary>The game's scripted checks: the battle scene with TestingChain and TestingPrefabs on one object.</summary>
	static SceneBuilder Testing(SceneBuilder b) {
		GamePlay(b, typeof(FooDungeonDataPostman));
		GameObject testing = b.Root("TestingChain", typeof(TestingChain), typeof(TestingPrefabs));
		b.Set(testing.GetComponent<TestingPrefabs>(), "dialogControllerPrefab", Resources.Load(DialogControllerPrefab));
		return b;
	}

	/// <summary>The pooled board objects and effects: pool key, prefab path, number made at start.</summary>
	static DCResourcePool.PrefabData[] PoolData() {
		List<DCResourcePool.PrefabData> data = new List<DCResourcePool.PrefabData>();
		foreach (string key in new[] { "flag default", "flag action", "flag confirm", "flag sacrifice", "castle", "chest", "chest light", "chest explosion", "number", "morale", "firestorm", "dungeon utl keelung" })
			data.Add(Pooled(key, "Prefab/" + key));
		foreach (string key in Effects)
			data.Add(Pooled(key, "Prefab/effect"));
		return data.ToArray();
	}

	static DCResourcePool.PrefabData Pooled(string key, string path) {
		DCResourcePool.PrefabData d = new DCResourcePool.PrefabData();
		d.prefabName = key;
		d.pathName = path;
		d.baseNumber = 1;
		return d;
	}

	// Effect keys the code asks the pool for, and the summon effects of the pieces.
	static readonly string[] Effects = {
		"alert", "arrow", "beam", "beam purple", "broken heart", "charge end", "circular light", "crystal01", "dark ball",
		"dead", "donut teleporter", "double fire ball purple", "drop", "electricity bolt", "fire circle 01",
		"fire puff sharp 01", "fireball", "fireball ps", "firework blue", "flash", "flash fx", "ground aura", "ground burst01",
		"ground impact", "heal01", "hemi sphere", "hit", "hit ice", "hit light", "ice ball", "landing03", "light ball",
		"light glow pink", "lightning circle", "lightning ground", "lightning loop", "magic aura b runic", "magic aura c blue",
		"magic aura c red", "magic aura runic blue", "magical ring", "meteor02", "pick up diamond", "pickup heart",
		"pickup heart 3", "pickup smiley", "pl eletric 02", "pl eletric explosion 02", "pl rainbow blaze 03", "plasma ball",
		"poison ball", "poison splash 02", "power aura", "ripple", "rock", "sacrifice aura", "shell", "skull resonance",
		"sky rays", "small explosion", "soft star", "sonic", "sprite ball", "storm aura", "vortex tornado"
	};
}
