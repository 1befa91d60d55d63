/*
 * Builds the startup scene in code and returns its MainMenu: cameras, sound, ads, decorations, the
 * menu UI, and the prefabs that the menu and stage copy. Obj makes every root inactive, and Build
 * later activates only the scene roots it lists at its end, so the block, effect, pattern and
 * stage prefabs stay inactive. Small helpers (Obj, Label, Sprite, Button, Tween) each make one
 * child object with one component. The Build methods nest these into the hierarchy that MainMenu
 * and Stage reach through fields, and that Host reaches by object name.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds what the Unity scene and its prefabs hold, with only the objects and fields that the code
/// reads. Each object is built inactive and its fields are set before it is activated, as Unity loads
/// a scene; prefabs stay inactive. Sprites are blank placeholders.
/// </summary>
public static class GameScene {
	public static MainMenu Build() {
		// Tagged MainCamera so Camera.main finds it; Host.Tile turns tile positions into screen
		// points through that camera.
		var mainCamera = Obj("Main Camera", null, 0, 0, -10);
		mainCamera.tag = "MainCamera";
		mainCamera.AddComponent<Camera>().orthographicSize = 640;
		var nearCamera = Obj("Near Camera", null, 0, 0, -10);
		nearCamera.tag = "NearCamera";
		nearCamera.AddComponent<Camera>().orthographicSize = 640;
		var farCamera = Obj("Far Camera", null, 0, 0, -10);
		farCamera.tag = "FarCamera";
		farCamera.AddComponent<Camera>().orthographicSize = 640;

		var sound = Obj("SfxManager", null);
		var sfx = sound.AddComponent<SfxManager>();
		// One AudioSource per enum name, in the value order Enum.GetNames gives, each a child of
		// the SfxManager object; music sources loop and sound-effect sources do not.
		sfx.BGMsources = Enum.GetNames(typeof(SfxBgmType)).Select(n => Audio(sound, "BGM_" + n, true)).ToArray();
		sfx.SEsources = Enum.GetNames(typeof(SfxSeType)).Select(n => Audio(sound, "SE_" + n, false)).ToArray();

		var ads = Obj("AdmobManager", null);
		ads.AddComponent<AdmobManager>();

		GameObject[] decorations = BuildDecorations();

		// The block and the two particle objects are prefabs: as roots left out of the final
		// activation, they stay inactive.
		var block = BuildBlock();
		var fxPair = Obj("FxPair", null);
		fxPair.AddComponent<ParticleSystem>();
		var fxLine = Obj("FxLine", null);
		fxLine.AddComponent<ParticleSystem>();
		// One pattern container per pattern; for example i = 2 registers the container Pattern02
		// under BlockPatternContainer/Pattern02.
		for(int i = 0; i < Global.NumPatterns; i++) {
			Resources.Register("BlockPatternContainer/Pattern" + i.ToString("00"), BuildPatterns(i));
		}
		// MainMenu.StartGame instantiates this inactive stage and activates the copy, once per
		// round.
		var stagePrefab = BuildStage(block, fxPair, fxLine);

		var ui = Obj("UI", null);
		var menu = Obj("Menu", ui);
		var main = Obj("MainMenu", null);
		var mainMenu = main.AddComponent<MainMenu>();
		mainMenu.menuRoot = menu;
		mainMenu.stagePrefab = stagePrefab;
		mainMenu.fxRootPanel = Obj("FX Panel", ui).AddComponent<UIPanel>();
		int numThemes = Enum.GetValues(typeof(Global.Theme)).Length;
		// One theme item per Global.Theme value; MainMenu.Start gives item i the index i.
		mainMenu.themeItems = Enumerable.Range(0, numThemes).Select(i => ThemeItem(menu, i)).ToArray();
		// All themes share the map items, so their count is the largest theme's map count, and
		// MainMenu.ShowMaps hides the extra ones. With 5 maps in Theme1 and 8 in Theme2, 8 items
		// are built, and 3 are hidden while Theme1 is shown.
		int numMaps = Enumerable.Range(0, numThemes).Max(t => Resources.LoadAll("Blocks/" + (Global.Theme)t).Length);
		mainMenu.mapItems = Enumerable.Range(0, numMaps).Select(i => MapItem(menu, i)).ToArray();
		Button(menu, "Normal", new EventDelegate(mainMenu, "OnClickNormal"));
		Button(menu, "Hard", new EventDelegate(mainMenu, "OnClickHard"));
		BuildPopups(menu);

		// MainMenu is activated after the SfxManager its Start reads; that Start runs in the frame
		// Host.Start steps after Build returns.
		foreach(var go in new[] { mainCamera, nearCamera, farCamera, sound, ads }.Concat(decorations).Concat(new[] { ui, main })) {
			go.SetActive(true);
		}
		return mainMenu;
	}

	/// <summary>
	/// Only a root is made inactive; a child stays active itself and follows its root. The parent
	/// is set before the position, so x, y and z are local to it, and for a root they are world
	/// coordinates.
	/// </summary>
	static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0, float z = 0) {
		var go = new GameObject(name);
		if(parent == null) {
			go.SetActive(false);
		}
		else {
			go.transform.parent = parent.transform;
		}
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>
	/// The 80 by 80 rect matches the block size set in BuildBlock.
	/// </summary>
	static Sprite Blank(string name) {
		return new Sprite { name = name, textureRect = new Rect(0, 0, 80, 80) };
	}

	/// <summary>
	/// The clip carries only the source's name, such as BGM_MainMenu.
	/// </summary>
	static AudioSource Audio(GameObject parent, string name, bool loop) {
		var source = Obj(name, parent).AddComponent<AudioSource>();
		source.clip = new AudioClip { name = name };
		source.loop = loop;
		return source;
	}

	static UILabel Label(GameObject parent, string name, string text = "") {
		var label = Obj(name, parent).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	static UISprite Sprite(GameObject parent, string name, string spriteName) {
		var sprite = Obj(name, parent).AddComponent<UISprite>();
		sprite.spriteName = spriteName;
		return sprite;
	}

	/// <summary>
	/// The half-second scale tween stays disabled until other code enables it. Its from and to keep
	/// their default of one until set, so until then a sample sets the scale to one.
	/// </summary>
	static void Tween(Component target) {
		var tween = target.gameObject.AddComponent<TweenScale>();
		tween.duration = 0.5f;
		tween.enabled = false;
	}

	/// <summary>
	/// A button: its sprite, the NGUI button with what the scene wires to its click, and the click
	/// sound.
	/// </summary>
	static GameObject Button(GameObject parent, string name, params EventDelegate[] onClick) {
		// Host.Press sends OnClick to this object, which UIPlaySFX is set to answer, then runs
		// onClick. It taps the first active button with the given name, so the Retry and MainMenu
		// buttons under both GameOver and PauseDialog are told apart by which one is active.
		var go = Sprite(parent, name, "Button_N").gameObject;
		go.AddComponent<UIButton>().onClick.AddRange(onClick);
		go.AddComponent<UIPlaySFX>().trigger = UIPlaySFX.Trigger.OnClick;
		return go;
	}

	/// <summary>
	/// Returns every root it makes so Build can activate them. The viewport corners are roots of
	/// their own, spanning 360 wide and 640 high around the origin.
	/// </summary>
	static GameObject[] BuildDecorations() {
		var bird = Obj("Bird", null, 120, -520);
		bird.AddComponent<SpriteRenderer>();
		var actor = bird.AddComponent<ActorBird>();
		actor.idle0Sprite = Blank("Bird_Idle0");
		actor.idle1Sprite = Blank("Bird_Idle1");
		actor.leftWalkSprite = Blank("Bird_Left");
		actor.rightWalkSprite = Blank("Bird_Right");

		var clouds = Obj("Clouds", null, 0, 420);
		Obj("Cloud", clouds).AddComponent<CloudMover>();

		var tree = Obj("Tree", null).AddComponent<TreeScroll>();
		tree.startPos = new Vector3(-420, -560, 0);
		tree.endPos = new Vector3(420, -560, 0);
		tree.scrollTime = 20;

		var wave = Obj("Wave", null, 0, -600);
		wave.AddComponent<WaveSprite>();

		var viewport = Obj("Viewport Camera", null);
		viewport.AddComponent<Camera>();
		var view = viewport.AddComponent<UIViewport>();
		var topLeft = Obj("Viewport TopLeft", null, -180, 320);
		var bottomRight = Obj("Viewport BottomRight", null, 180, -320);
		view.topLeft = topLeft.transform;
		view.bottomRight = bottomRight.transform;
		return new[] { bird, clouds, tree.gameObject, wave, topLeft, bottomRight, viewport };
	}

	/// <summary>
	/// The cube and hint hang under Root, while the shadow is Root's sibling, so moving Root leaves
	/// the shadow in place. Host.Tile takes a tile's centre as the block's position plus Root's
	/// local position.
	/// </summary>
	static GameObject BuildBlock() {
		var go = Obj("Block", null);
		var block = go.AddComponent<Block>();
		block.size = new Vector2(80, 80);
		block.depth = new Vector2(6, 8);
		block.rootObj = Obj("Root", go);
		block.cubeRenderer = Obj("Cube", block.rootObj).AddComponent<SpriteRenderer>();
		block.hintRenderer = Obj("Hint", block.rootObj).AddComponent<SpriteRenderer>();
		block.shadowObj = Obj("Shadow", go);
		block.shadowRenderer = block.shadowObj.AddComponent<SpriteRenderer>();
		return go;
	}

	/// <summary>
	/// For index 1 the container is Pattern01, with sprites Pattern01_Normal, _Hint, _Fixed and
	/// _Shadow and 20 pattern sprites, Pattern01_00 to Pattern01_19.
	/// </summary>
	static GameObject BuildPatterns(int index) {
		string name = "Pattern" + index.ToString("00");
		var go = Obj(name, null);
		var container = go.AddComponent<PatternContainer>();
		container.normalSprite = Blank(name + "_Normal");
		container.hintSprite = Blank(name + "_Hint");
		container.fixedSprite = Blank(name + "_Fixed");
		container.shadowSprite = Blank(name + "_Shadow");
		container.patterns = Enumerable.Range(0, 20).Select(i => Blank(name + "_" + i.ToString("00"))).ToArray();
		return go;
	}

	static BlockManager Manager(GameObject parent, string name, GameObject block, string startupMapPath) {
		var manager = Obj(name, parent).AddComponent<BlockManager>();
		manager.blockPrefab = block;
		manager.gapSize = new Vector2(4, 4);
		manager.startupMapPath = startupMapPath;
		return manager;
	}

	static GameObject BuildStage(GameObject block, GameObject fxPair, GameObject fxLine) {
		var root = Obj("Stage", null);
		var stage = root.AddComponent<Stage>();
		// The game board gets no startup map path; Ready and Go get resource paths under Blocks,
		// beside the theme folders where MainMenu counts maps.
		stage.blockManagerGame = Manager(root, "Game", block, "");
		stage.blockManagerReady = Manager(root, "Ready", block, "Blocks/Ready");
		stage.blockManagerGo = Manager(root, "Go", block, "Blocks/Go");
		Obj("FX", root);
		stage.fxPairPrefab = fxPair;
		stage.fxLinePrefab = fxLine;

		var ui = Obj("UI", root);
		stage.uiRootPanel = ui.AddComponent<UIPanel>();
		var top = Obj("TopBar", ui);
		stage.uiTopAnchor = top.AddComponent<UIWidget>();
		stage.mapNameLabel = Label(top, "MapName");
		stage.difficultyLabel = Label(top, "Difficulty");
		stage.scoreLabel = Label(top, "Score", "0");
		var count = stage.scoreLabel.gameObject.AddComponent<TweenCount>();
		count.countLabel = stage.scoreLabel;
		count.stringFormat = "#,#";
		count.duration = 0.5f;
		stage.timerLabel = Label(top, "Timer");
		stage.timerProgressbarSprite = Sprite(top, "TimerBar", "bar-green-mid");
		stage.timerProgressbarGlowSprite = Sprite(top, "TimerGlow", "bar-glow");
		stage.timerProgressbarGlowSprite.gameObject.SetActive(false);
		// Three star sprites, each given its own disabled scale tween just below.
		stage.starSprites = Enumerable.Range(0, 3).Select(i => Sprite(top, "Star" + i, "Star")).ToArray();
		foreach(var star in stage.starSprites) Tween(star);
		stage.remainLabel = Label(top, "Remain");
		stage.removableLabel = Label(top, "Removable");
		stage.pauseButton = Button(top, "Pause", new EventDelegate(stage, "OnClickPause")).GetComponent<UIButton>();

		var bottom = Obj("BottomBar", ui);
		var hint = Button(bottom, "Hint", new EventDelegate(stage, "OnClickHint"));
		stage.hintButton = hint.GetComponent<UIButton>();
		// The count labels are children of their buttons, so Host.Show prints them under the
		// button's path, ending in BottomBar/Hint/Count.
		stage.numHintLabel = Label(hint, "Count");
		var shuffle = Button(bottom, "Shuffle", new EventDelegate(stage, "OnClickShuffle"));
		stage.shuffleButton = shuffle.GetComponent<UIButton>();
		stage.numShuffleLabel = Label(shuffle, "Count");
		stage.shuffleArrowSprite = Sprite(shuffle, "Arrow", "Arrow");
		Tween(stage.shuffleArrowSprite);
		stage.disableBackObj = Obj("DisableBack", ui);

		var start = Obj("StartPanel", ui);
		stage.uiStartPanel = start.AddComponent<UIPanel>();
		stage.startDifficultyLabel = Label(start, "Difficulty");
		stage.themeSprite = Sprite(start, "Theme", "");
		stage.levelLabel = Label(start, "Level");

		var over = Obj("GameOver", ui);
		var gameOver = over.AddComponent<UIGameOver>();
		// Tween puts the scale tween on the GameOver object itself, since any component leads to
		// its object.
		Tween(gameOver);
		gameOver.diffcultyLabel = Label(over, "Difficulty");
		gameOver.clearTimeLabel = Label(over, "ClearTime");
		gameOver.starSprites = Enumerable.Range(0, 3).Select(i => Sprite(over, "Star" + i, "Star")).ToArray();
		foreach(var star in gameOver.starSprites) Tween(star);
		gameOver.fxStar = Enumerable.Range(0, 3).Select(i => Obj("FxStar" + i, over).AddComponent<ParticleSystem>()).ToArray();
		gameOver.disableSprite = Sprite(over, "Disable", "Black");
		Tween(gameOver.disableSprite);
		gameOver.openMsgLabel = Label(over, "OpenMessage");
		gameOver.openMsgLabel.gameObject.SetActive(false);
		gameOver.mainMenuBtn = Button(over, "MainMenu", new EventDelegate(stage, "OnClickMainMenu")).GetComponent<UIButton>();
		gameOver.retryBtn = Button(over, "Retry", new EventDelegate(stage, "OnClickRetry")).GetComponent<UIButton>();
		gameOver.nextMapBtn = Button(over, "Next", new EventDelegate(stage, "OnClickNextMap")).GetComponent<UIButton>();
		stage.uiGameOver = gameOver;

		var pause = Obj("PauseDialog", ui);
		// The transform serves as the component here, so the tween lands on the dialog object.
		Tween(pause.transform);
		Button(pause, "Continue", new EventDelegate(stage, "OnClickContinue"));
		Button(pause, "MainMenu", new EventDelegate(stage, "OnClickMainMenu"));
		Button(pause, "Retry", new EventDelegate(stage, "OnClickRetry"));
		stage.uiPauseDialog = pause;
		return root;
	}

	static UIThemeItem ThemeItem(GameObject menu, int index) {
		// Built without delegates because the item's handler can be wired only once the item
		// exists; MainMenu then sets the item's clickCallback.
		var go = Button(menu, "Theme" + index);
		var item = go.AddComponent<UIThemeItem>();
		go.GetComponent<UIButton>().onClick.Add(new EventDelegate(item, "OnClickItem"));
		item.themeIconSprite = Sprite(go, "Icon", "");
		item.lockSprite = Sprite(go, "Lock", "Lock");
		item.glowSprite = Sprite(go, "Glow", "Glow");
		item.starsLabel = Label(go, "Stars");
		item.starSprite = Sprite(go, "Star", "Star");
		item.unlockRootObj = Obj("Unlock", go);
		item.unlockRootObj.SetActive(false);
		item.unlockGlowSprite = Sprite(item.unlockRootObj, "UnlockGlow", "Glow");
		item.unlockConditionBackLabel = Label(go, "Condition", "Clear the theme before");
		item.newLabel = Label(go, "New", "NEW");
		return item;
	}

	static UIMapItem MapItem(GameObject menu, int index) {
		var go = Button(menu, "Map" + index);
		var item = go.AddComponent<UIMapItem>();
		go.GetComponent<UIButton>().onClick.Add(new EventDelegate(item, "OnClickItem"));
		// Three stars for each difficulty, matching the Normal and Hard star counts that MainMenu
		// saves per map.
		item.normalStarSprites = Enumerable.Range(0, 3).Select(i => Sprite(go, "NormalStar" + i, "Star")).ToArray();
		item.hardStarSprites = Enumerable.Range(0, 3).Select(i => Sprite(go, "HardStar" + i, "Star")).ToArray();
		item.lockSprite = Sprite(go, "Lock", "Lock");
		item.glossSprite = Sprite(go, "Gloss", "Gloss");
		Tween(item.glossSprite);
		return item;
	}

	/// <summary>
	/// Each popup is opened by its button (activate, then Open) and shut by its Close button.
	/// </summary>
	static T Popup<T>(GameObject menu, string buttonName) where T : MonoBehaviour {
		// As a child of the menu, Obj leaves the popup active, so it is deactivated here to start
		// closed; its component waits inactive until the first open.
		var popup = Obj(buttonName + "Popup", menu);
		popup.SetActive(false);
		var comp = popup.AddComponent<T>();
		// The delegates run in order, so the popup is activated before Open is called on its
		// component.
		Button(menu, buttonName, new EventDelegate(popup, "SetActive", true), new EventDelegate(comp, "Open"));
		// Close only deactivates the popup; no method of the component runs.
		Button(popup, "Close", new EventDelegate(popup, "SetActive", false));
		return comp;
	}

	static void BuildPopups(GameObject menu) {
		var option = Popup<UIOption>(menu, "Options");
		var go = option.gameObject;
		option.bgmOnOff = new[] {
			Button(go, "BGM_On", new EventDelegate(option, "OnClickBGM_ON")).GetComponent<UISprite>(),
			Button(go, "BGM_Off", new EventDelegate(option, "OnClickBGM_OFF")).GetComponent<UISprite>()
		};
		option.soundOnOff = new[] {
			Button(go, "Sound_On", new EventDelegate(option, "OnClickSound_ON")).GetComponent<UISprite>(),
			Button(go, "Sound_Off", new EventDelegate(option, "OnClickSound_OFF")).GetComponent<UISprite>()
		};
		// NumPatterns + 1 buttons, Pattern0 to Pattern3, wired to OnClickPattern0 to
		// OnClickPattern3. The last is the random choice, Global.RandomPatternIndex 3, and each
		// button gets an arrow with its own tween.
		option.selectArrows = Enumerable.Range(0, Global.NumPatterns + 1).Select(i => {
			var arrow = Sprite(Button(go, "Pattern" + i, new EventDelegate(option, "OnClickPattern" + i)), "Arrow", "Arrow");
			Tween(arrow);
			return arrow;
		}).ToArray();

		var howTo = Popup<UIHowTo>(menu, "HowTo");
		// Pages 0 to 2 show sprites HowTo0 to HowTo2 and have buttons wired to OnClickButton0 to
		// OnClickButton2.
		howTo.waySprites = Enumerable.Range(0, 3).Select(i => Sprite(howTo.gameObject, "Way" + i, "HowTo" + i)).ToArray();
		howTo.wayButtons = Enumerable.Range(0, 3)
			.Select(i => Button(howTo.gameObject, "Page" + i, new EventDelegate(howTo, "OnClickButton" + i)).GetComponent<UIButton>()).ToArray();

		Popup<UICredits>(menu, "Credits");
		Popup<UIExit>(menu, "Exit");
	}
}
