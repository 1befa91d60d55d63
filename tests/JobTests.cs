/*
 * Checks the game end to end. Each test builds a fresh Game, which resets the engine's static
 * scene, time, randomness, PlayerPrefs and Resources, and may seed PlayerPrefs before the host
 * starts. The test then drives the scene with typed commands through Do and asserts on what `show`
 * prints, on component fields, on SfxManager's AudioSources and on saved PlayerPrefs. All of that
 * state is static and Random restarts from the same seed, so each run of a test repeats, and tests
 * must not run side by side.
 */
using System;
using System.IO;
using System.Linq;
using GoogleMobileAds.Common;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of shared/jobs.md, through the scene and the typed commands of the example.
/// </summary>
public class JobTests {
	[Fact]
	public void Job01_MenuStartPlaysMusicAppliesSettingsAndFillsTheLists() {
		// The setting is written after Engine.Reset has emptied PlayerPrefs but before Host.Start.
		// The menu therefore starts with music off: the menu track still plays, only muted, while
		// effects stay audible.
		var g = new Game(() => PlayerPrefs.SetInt("BGM", 0));
		Assert.True(Game.BGM(SfxBgmType.MainMenu).isPlaying);
		Assert.True(Game.BGM(SfxBgmType.MainMenu).mute);
		Assert.False(Game.SE(SfxSeType.ButtonClick).mute);
		// Shown gives a label's text in quotes and null for a lock that is not displayed. A fresh
		// save has the first theme open and its star count at zero.
		Assert.Equal("\"00/12\"", g.Shown("UI/Menu/Theme0/Stars"));
		Assert.Null(g.Shown("UI/Menu/Theme0/Lock"));
		Assert.Equal("[Lock] on", g.Shown("UI/Menu/Theme1/Lock"));
		Assert.Equal("[Lock] on", g.Shown("UI/Menu/Map1/Lock"));
		Assert.Equal("[Star] off", g.Shown("UI/Menu/Map0/NormalStar0"));
	}

	[Fact]
	public void Job02_ThemeListLocksShakesOpensAndGlows() {
		var g = new Game();
		var locked = MainMenu.Instance.themeItems[1];
		// The locked item's x is taken before the press, since the shake moves it and must bring
		// it back to exactly this value.
		float home = locked.transform.localPosition.x;
		g.Do("press Theme1");
		Assert.NotEqual(home, locked.transform.localPosition.x);
		Assert.True(Game.SE(SfxSeType.MissSelection).isPlaying);
		Assert.False(Game.SE(SfxSeType.ButtonClick).isPlaying);
		Assert.Equal(0, MainMenu.Instance.selectedThemeIndex);
		// A tap in the middle of the shake shakes again about the same home.
		g.Do("wait 0.05", "press Theme1", "wait 1");
		// Exact equality holds only if the second shake kept the first home rather than starting
		// from the shifted mid-shake position.
		Assert.Equal(home, locked.transform.localPosition.x);

		locked.SetIndex(16);
		locked.UpdateInfo();
		Assert.Equal("\"NEW\"", g.Shown("UI/Menu/Theme1/New"));

		// Clearing the last map of the first theme opens the second, which glows back in the menu.
		g = new Game(() => MainMenu.SetMapInfo(0, 0, 1, 0));
		g.Do("press Map1");
		g.Play();
		// Clear issues cheat until no tiles remain, at most 100 times, and the wait then lets the
		// result screen appear.
		g.Clear();
		g.Do("wait 4");
		Assert.Equal("\"Unlocked Next Theme\"", g.Shown(Game.Over + "OpenMessage"));
		Assert.Equal(1, MainMenu.Instance.nextThemeIndex);
		g.Do("press MainMenu", "wait 1");
		var opened = MainMenu.Instance.themeItems[1];
		Assert.True(opened.unlockRootObj.activeSelf);
		// The unlock glow's parent is the menu's effect panel rather than the theme item.
		Assert.Same(MainMenu.Instance.fxRootPanel.transform, opened.unlockRootObj.transform.parent);
		Assert.Equal("\"04/12\"", g.Shown("UI/Menu/Theme0/Stars"));
		g.Do("press Theme1");
		Assert.Equal(1, MainMenu.Instance.selectedThemeIndex);
		Assert.Equal("\"00/12\"", g.Shown("UI/Menu/Theme1/Stars"));
		Assert.Equal("[Lock] on", g.Shown("UI/Menu/Map1/Lock"));
	}

	[Fact]
	public void Job03_MapListShowsLockAndStarRowsAndSelects() {
		var g = new Game();
		g.Do("press Map1");
		// In a fresh save map 1 is locked, so pressing it leaves map 0 selected.
		Assert.Equal(0, MainMenu.Instance.selectedMapIndex);

		g = new Game(() => MainMenu.SetMapInfo(0, 0, 2, 1));
		Assert.Equal("[Star] on", g.Shown("UI/Menu/Map0/NormalStar1"));
		Assert.Equal("[Star] off", g.Shown("UI/Menu/Map0/NormalStar2"));
		Assert.Equal("[Star] on", g.Shown("UI/Menu/Map0/HardStar0"));
		Assert.Equal("[Star] off", g.Shown("UI/Menu/Map0/HardStar1"));
		Assert.Null(g.Shown("UI/Menu/Map1/Lock"));
		var map = MainMenu.Instance.mapItems[1];
		// The gloss tween is switched off first, so finding it on after the press shows that the
		// press turned it on.
		map.glossSprite.GetComponent<UITweener>().enabled = false;
		g.Do("press Map1");
		Assert.Equal(1, MainMenu.Instance.selectedMapIndex);
		Assert.Same(map, MainMenu.Instance.selectedMapItem);
		Assert.True(map.glossSprite.GetComponent<UITweener>().enabled);
	}

	[Fact]
	public void Job04_NormalRoundStartsWithBannersBarsCountsAndMusic() {
		var g = new Game();
		// Timeline after pressing Normal: at 1.1 s the start banner and ready tiles show. At 2.0 s
		// the ready board is hidden, the go board shows, and the top bar is still off its anchor.
		// At 3.4 s every tile is on, and at 5.4 s the top bar sits at anchor 0 with the counts and
		// clock filled.
		g.Do("press Normal", "wait 1.1");
		Assert.Equal("\"Normal\"", g.Shown("Stage(Clone)/UI/StartPanel/Difficulty"));
		Assert.Contains(g.Stage.blockManagerReady.GetActiveBlocks(), b => b.gameObject.activeSelf);
		g.Do("wait 0.9");
		Assert.False(g.Stage.blockManagerReady.gameObject.activeSelf);
		Assert.Contains(g.Stage.blockManagerGo.GetActiveBlocks(), b => b.gameObject.activeSelf);
		Assert.True(g.Stage.uiTopAnchor.topAnchor.absolute > 0);
		g.Do("wait 1.4");
		Assert.All(g.Tiles, b => Assert.True(b.gameObject.activeSelf));
		g.Do("wait 2");
		Assert.Equal(0, g.Stage.uiTopAnchor.topAnchor.absolute);
		Assert.Equal("\"1-1\"", g.Shown(Game.Top + "MapName"));
		Assert.Equal("\"Normal\"", g.Shown(Game.Top + "Difficulty"));
		Assert.Equal(Global.NormalColor, g.Stage.difficultyLabel.color);
		Assert.Equal("\"(3)\"", g.Shown("Stage(Clone)/UI/BottomBar/Hint/Count"));
		Assert.Equal("\"(3)\"", g.Shown("Stage(Clone)/UI/BottomBar/Shuffle/Count"));
		Assert.True(g.Stage.timerProgressbarSprite.fillAmount > 0.95f);
		Assert.True(Game.BGM(SfxBgmType.Game).isPlaying);
		Assert.False(Game.BGM(SfxBgmType.MainMenu).isPlaying);
	}

	[Fact]
	public void Job04_HardRoundHasItsCountsColourAndConstantWave() {
		var g = new Game();
		g.Play("Hard");
		Assert.Equal("\"Hard\"", g.Shown(Game.Top + "Difficulty"));
		Assert.Equal(Global.HardColor, g.Stage.difficultyLabel.color);
		Assert.Equal("\"(1)\"", g.Shown("Stage(Clone)/UI/BottomBar/Hint/Count"));
		Assert.Equal("\"(1)\"", g.Shown("Stage(Clone)/UI/BottomBar/Shuffle/Count"));
		g.Do("wait 3");
		// Tiles are left 3 s more before the wave is sampled; over 0.3 s a tile's root moves more
		// than 1 unit, which a still board would not.
		Transform pivot = g.Tiles[0].rootObj.transform;
		Vector3 before = pivot.localPosition;
		g.Do("wait 0.3");
		Assert.True(Vector3.Distance(before, pivot.localPosition) > 1f);
	}

	[Fact]
	public void Job05_TilesSelectShakeAndPairByTheMouse() {
		var g = new Game();
		g.Play();
		// During play the main camera has a size other than 640, the size it returns to in the
		// menu (see Job12).
		Assert.NotEqual(640f, Camera.main.orthographicSize);
		// GetHintBlocks gives a removable pair. The tile other has a different Index, so tapping
		// it after first is a mismatch that moves the selection and plays the miss sound.
		PairIndex[] pair = g.Board.GetHintBlocks();
		Block first = g.Board.GetBlock(pair[0]), second = g.Board.GetBlock(pair[1]);
		Block other = g.Tiles.First(b => b.Index != first.Index);
		g.Tap(first);
		Assert.True(first.Selected);
		g.Tap(other);
		Assert.False(first.Selected);
		Assert.True(other.Selected);
		Assert.True(Game.SE(SfxSeType.MissSelection).isPlaying);
		g.Tap(first);
		g.Tap(second);
		Assert.True(first.IsEmpty && second.IsEmpty);
		// One pair gone leaves 14 of the 16 tiles the Normal board starts with.
		Assert.Equal(14, g.Board.GetNumActiveBlocks());
		g.Do("wait 1.5");
		// The top bar is read after 1.5 s, by which time it shows 200, the score for one pair.
		Assert.Equal("\"200\"", g.Shown(Game.Top + "Score"));
		Assert.Equal("\"14\"", g.Shown(Game.Top + "Remain"));
		Assert.Equal("\"" + g.Board.GetNumRemovableBlocks() + "\"", g.Shown(Game.Top + "Removable"));
	}

	[Fact]
	public void Job06_HintMarksAPairAndCostsOnlyWhenOneExists() {
		var g = new Game();
		g.Play();
		g.Do("press Hint");
		Block[] hinted = g.Tiles.Where(b => b.Hint).ToArray();
		Assert.Equal(2, hinted.Length);
		// Both marked tiles share an Index, and the count drops from 3 to 2.
		Assert.Equal(hinted[0].Index, hinted[1].Index);
		Assert.Equal("\"(2)\"", g.Shown("Stage(Clone)/UI/BottomBar/Hint/Count"));

		Block[] tiles = g.Tiles;
		// Giving every tile its own Index leaves no pair, so the second Hint marks nothing and the
		// count stays at 2.
		for(int i = 0; i < tiles.Length; i++) tiles[i].Index = i;
		g.Do("press Hint");
		Assert.DoesNotContain(g.Tiles, b => b.Hint);
		Assert.Equal("\"(2)\"", g.Shown("Stage(Clone)/UI/BottomBar/Hint/Count"));
	}

	[Fact]
	public void Job07_ShuffleCostsOneAndAStuckBoardShufflesFreeThenLoses() {
		var g = new Game();
		g.Play();
		string[] before = g.Tiles.Select(b => b.Index.ToString()).ToArray();
		g.Do("press Shuffle", "wait 1");
		string[] after = g.Tiles.Select(b => b.Index.ToString()).ToArray();
		Assert.Equal("\"(2)\"", g.Shown("Stage(Clone)/UI/BottomBar/Shuffle/Count"));
		// Sorting the Index strings compares the tiles as multisets: a shuffle keeps the same
		// tiles but must change their order.
		Assert.Equal(before.OrderBy(s => s), after.OrderBy(s => s));
		Assert.NotEqual(before, after);

		// One adjacent pair among tiles that can never pair: once it goes, shuffling can't help.
		Block[] tiles = g.Tiles;
		// Every tile gets its own Index, then the tile at (2,1) takes the Index of its neighbour
		// at (1,1), making that the only pair on the board.
		for(int i = 0; i < tiles.Length; i++) tiles[i].Index = i;
		Block a = g.Board.GetBlock(1, 1), b = g.Board.GetBlock(2, 1);
		b.Index = a.Index;
		g.Tap(a);
		g.Tap(b);
		// stuck is the board after the last pair goes; within 0.5 s it has been reshuffled without
		// a press.
		string[] stuck = g.Tiles.Select(t => t.Index.ToString()).ToArray();
		g.Do("wait 0.5");
		Assert.NotEqual(stuck, g.Tiles.Select(t => t.Index.ToString()).ToArray());
		g.Do("wait 3");
		// The count is still 2, so the automatic shuffle was free. With no Index repeated, no
		// shuffle can help, and the round ends in a loss with Next disabled.
		Assert.Equal("\"(2)\"", g.Shown("Stage(Clone)/UI/BottomBar/Shuffle/Count"));
		Assert.True(g.Stage.bGameOver);
		Assert.Contains("(disabled)", g.Shown(Game.Over + "Next"));
	}

	[Fact]
	public void Job08_ClockCountsDownThroughStarBandsAndTimesOut() {
		var g = new Game();
		g.Play();
		// Counted from after Play: at 36.5 s the third star is gone and the bar is blue. At 48.5 s
		// the second star goes, the bar turns red and the warning sound plays. At 52.5 s the last
		// star goes with 8 s on the clock, and by 62.5 s time is out.
		g.Do("wait 36.5");
		Assert.Equal("[Star] off", g.Shown(Game.Top + "Star2"));
		Assert.Equal("[Star] on", g.Shown(Game.Top + "Star1"));
		Assert.Equal("[bar-blue-mid] on", g.Shown(Game.Top + "TimerBar"));
		Assert.False(Game.SE(SfxSeType.Warning).isPlaying);
		g.Do("wait 12");
		Assert.Equal("[Star] off", g.Shown(Game.Top + "Star1"));
		Assert.Equal("[Star] on", g.Shown(Game.Top + "Star0"));
		Assert.Equal("[bar-red-mid] on", g.Shown(Game.Top + "TimerBar"));
		Assert.True(Game.SE(SfxSeType.Warning).isPlaying);
		g.Do("wait 4");
		Assert.Equal("[Star] off", g.Shown(Game.Top + "Star0"));
		Assert.Equal("\"00:08\"", g.Shown(Game.Top + "Timer"));
		g.Do("wait 10");
		Assert.True(g.Stage.bGameOver);
		Assert.True(Game.SE(SfxSeType.Fail).isPlaying);
		// At the loss some tiles have dropped below y = -100.
		Assert.Contains(g.Tiles, b => b.rootObj.transform.localPosition.y < -100f);
	}

	[Fact]
	public void Job09_PauseFreezesTimeByButtonBackKeyAndFocus() {
		var g = new Game();
		g.Play();
		// The pause button, the back key and the suspend command each open the same dialog and set
		// timeScale to 0. The timer text is unchanged after 2 s, and Continue makes it move again.
		foreach(string pause in new[] { "press Pause", "back", "suspend" }) {
			g.Do(pause);
			Assert.True(g.Stage.uiPauseDialog.activeSelf);
			Assert.Equal(0f, Time.timeScale);
			string timer = g.Shown(Game.Top + "Timer");
			g.Do("wait 2");
			Assert.Equal(timer, g.Shown(Game.Top + "Timer"));
			g.Do("press Continue", "wait 2");
			Assert.False(g.Stage.uiPauseDialog.activeSelf);
			Assert.NotEqual(timer, g.Shown(Game.Top + "Timer"));
		}
	}

	[Fact]
	public void Job10_WinCountsStarsSavesAndUnlocksTheNextMap() {
		var g = new Game();
		g.Play();
		g.Clear();
		g.Do("wait 2");
		// Two seconds after the last pair the clear time is shown. 1.5 s later the stars have
		// filled in, three are saved under Map_0_0_Normal, and the next round is map 1 of the same
		// theme at Normal.
		Assert.NotEqual("\"00:00\"", g.Shown(Game.Over + "ClearTime"));
		g.Do("wait 1.5");
		Assert.Equal("[Star] on", g.Shown(Game.Over + "Star2"));
		Assert.Equal(3, PlayerPrefs.GetInt("Map_0_0_Normal"));
		Assert.Equal("\"Unlocked Next Level\"", g.Shown(Game.Over + "OpenMessage"));
		Assert.Equal(0, MainMenu.Instance.nextThemeIndex);
		Assert.Equal(1, MainMenu.Instance.nextMapIndex);
		Assert.Equal(Global.MapDifficulty.Normal, MainMenu.Instance.nextDifficulty);
		Assert.Contains("(enabled)", g.Shown(Game.Over + "MainMenu"));
		Assert.Contains("(enabled)", g.Shown(Game.Over + "Retry"));
		Assert.Contains("(enabled)", g.Shown(Game.Over + "Next"));
	}

	[Fact]
	public void Job11_LossLeavesOnlyMainMenuAndRetry() {
		var g = new Game();
		g.Play();
		// bonus -100 takes time off the clock, so the round is lost within 2.5 s. Nothing is
		// saved, so the key still gives its default 0.
		g.Do("bonus -100", "wait 2.5");
		Assert.Contains("(enabled)", g.Shown(Game.Over + "MainMenu"));
		Assert.Contains("(enabled)", g.Shown(Game.Over + "Retry"));
		Assert.Contains("(disabled)", g.Shown(Game.Over + "Next"));
		Assert.Equal(0, PlayerPrefs.GetInt("Map_0_0_Normal"));
	}

	[Fact]
	public void Job12_LeavingFadesReturnsTheCameraAndGoesToMenuRetryOrNext() {
		var g = new Game();
		g.Play();
		g.Do("press Pause", "press MainMenu", "wait 0.3");
		// 0.3 s after leaving, the tiles are fading. By 0.8 s the stage is gone and the camera is
		// back at size 640 and (0, 0, -10), compared as one-decimal text, which tolerates small
		// float differences.
		Assert.True(g.Tiles[0].Alpha < 1f);
		g.Do("wait 0.5");
		Assert.Null(g.Stage);
		Assert.Equal(640f, Camera.main.orthographicSize);
		Assert.Equal(new Vector3(0, 0, -10).ToString(), Camera.main.transform.position.ToString());
		Assert.True(MainMenu.Instance.menuRoot.activeSelf);
		Assert.True(Game.BGM(SfxBgmType.MainMenu).isPlaying);

		g.Play();
		Stage first = g.Stage;
		g.Do("press Pause", "press Retry", "wait 1");
		// Retry builds a new Stage for the same map, 1-1.
		Assert.NotSame(first, g.Stage);
		Assert.Equal("\"1-1\"", g.Shown(Game.Top + "MapName"));

		// Retry's wait of 1 s plus this wait of 4 s match the 5 s Play allows for the intro before
		// Clear.
		g.Do("wait 4");
		g.Clear();
		g.Do("wait 4", "press Next", "wait 1");
		Assert.Equal("\"1-2\"", g.Shown(Game.Top + "MapName"));
		Assert.Equal(1, MainMenu.Instance.selectedMapIndex);
	}

	[Fact]
	public void Job13_OptionsSwitchSoundAndPickThePatternOfTheNextRound() {
		var g = new Game();
		g.Do("press Options");
		Assert.True(Game.SE(SfxSeType.OpenPopup).isPlaying);
		// Each toggle is saved as 0 in PlayerPrefs, the pressed sprite shows on BGM_Off, and only
		// the chosen pattern has its arrow.
		g.Do("press BGM_Off", "press Sound_Off", "press Pattern2");
		Assert.True(Game.BGM(SfxBgmType.MainMenu).mute);
		Assert.True(Game.SE(SfxSeType.Hint).mute);
		Assert.StartsWith("[Button_P] on", g.Shown("UI/Menu/OptionsPopup/BGM_Off"));
		Assert.Equal(0, PlayerPrefs.GetInt("BGM"));
		Assert.Equal(0, PlayerPrefs.GetInt("SOUND"));
		Assert.NotNull(g.Shown("UI/Menu/OptionsPopup/Pattern2/Arrow"));
		Assert.Null(g.Shown("UI/Menu/OptionsPopup/Pattern1/Arrow"));
		g.Do("press BGM_On", "press Close");
		Assert.False(Game.BGM(SfxBgmType.MainMenu).mute);
		Assert.Null(g.Shown("UI/Menu/OptionsPopup/Close"));
		g.Play();
		// The pattern chosen in the menu decides the tile sprites of the next round.
		Assert.StartsWith("Pattern02_", g.Tiles[0].cubeRenderer.sprite.name);
		g.Do("press Pause", "press MainMenu", "wait 1", "press Options", "press Pattern3", "press Close");
		g.Play();
		// After Pattern3 the tiles use a set named Pattern00_ to Pattern02_.
		Assert.Matches("^Pattern0[0-2]_", g.Tiles[0].cubeRenderer.sprite.name);
	}

	[Fact]
	public void Job14_HowToShowsOnePageAtATime() {
		var g = new Game();
		g.Do("press HowTo");
		Assert.Equal("[HowTo0] on", g.Shown("UI/Menu/HowToPopup/Way0"));
		g.Do("press Page2");
		Assert.Equal("[HowTo0] off", g.Shown("UI/Menu/HowToPopup/Way0"));
		Assert.Equal("[HowTo1] off", g.Shown("UI/Menu/HowToPopup/Way1"));
		Assert.Equal("[HowTo2] on", g.Shown("UI/Menu/HowToPopup/Way2"));
	}

	[Fact]
	public void Job15_CreditsAndExitOpenWithTheirSound() {
		var g = new Game();
		foreach(string popup in new[] { "Credits", "Exit" }) {
			// The popup sound is stopped first, so isPlaying proves that this press started it
			// again.
			Game.SE(SfxSeType.OpenPopup).Stop();
			g.Do("press " + popup);
			Assert.NotNull(g.Shown("UI/Menu/" + popup + "Popup/Close"));
			Assert.True(Game.SE(SfxSeType.OpenPopup).isPlaying);
			g.Do("press Close");
			Assert.Null(g.Shown("UI/Menu/" + popup + "Popup/Close"));
		}
	}

	[Fact]
	public void Job16_AdsLoadShowEveryThirdExitAndReload() {
		var g = new Game();
		// The Game constructor sends Console output to g.log, so ad events are read from that
		// text.
		string start = g.log.ToString();
		Assert.Contains("AdNetwork: banner loaded", start);
		Assert.Contains("AdNetwork: banner shown", start);
		Assert.Contains("AdmobManager:AdLoaded", start);
		for(int exit = 1; exit <= 3; exit++) {
			// On the third exit one ad load is made to fail; only that exit shows the
			// interstitial.
			if(exit == 3) AdNetworkClient.FailLoads = 1;
			g.Play();
			g.Do("press Pause", "press MainMenu", "wait 1");
			Assert.Equal(exit == 3, g.log.ToString().Contains("AdNetwork: interstitial shown"));
		}
		string ads = g.log.ToString();
		int closed = ads.IndexOf("AdmobManager:AdClosed"), failed = ads.IndexOf("AdmobManager:AdFailedToLoad");
		// The log must show the ad closed, then a failed load, then a later successful load.
		Assert.True(0 < closed && closed < failed);
		Assert.True(failed < ads.LastIndexOf("AdmobManager:AdLoaded"));
	}

	[Fact]
	public void Job17_DecorationsMove() {
		var g = new Game();
		var bird = UnityEngine.Object.FindObjectOfType<ActorBird>();
		var cloud = UnityEngine.Object.FindObjectOfType<CloudMover>().transform;
		var tree = UnityEngine.Object.FindObjectOfType<TreeScroll>().transform;
		var wave = UnityEngine.Object.FindObjectOfType<WaveSprite>().transform;
		Vector3 birdStart = bird.transform.position, cloudStart = cloud.localPosition, treeStart = tree.position, waveStart = wave.localPosition;
		var sprites = new System.Collections.Generic.HashSet<string>();
		// Each wait of 0.0167 s rounds to one 1/60 s frame, so 570 steps run 9.5 s, sampling the
		// bird's sprite every frame.
		for(int i = 0; i < 570; i++) {
			g.Do("wait 0.0167");
			sprites.Add(bird.GetComponent<SpriteRenderer>().sprite.name);
		}
		Assert.Contains("Bird_Idle1", sprites);
		Assert.True(sprites.Contains("Bird_Left") || sprites.Contains("Bird_Right"));
		Assert.NotEqual(birdStart.x, bird.transform.position.x);
		Assert.NotEqual(cloudStart.x, cloud.localPosition.x);
		Assert.True(tree.position.x > treeStart.x);
		Assert.NotEqual(waveStart.y, wave.localPosition.y);
		var view = UnityEngine.Object.FindObjectOfType<UIViewport>().GetComponent<Camera>();
		Assert.Equal(new Rect(0.25f, 0.25f, 0.5f, 0.5f), view.rect);
		Assert.Equal(0.5f, view.orthographicSize);
	}

	[Fact]
	public void Job18_ProgressOutlivesARestart() {
		// The test runs with a new temp folder as the current directory and deletes it afterwards.
		string folder = Directory.CreateTempSubdirectory().FullName;
		string previous = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory(folder);
		try {
			new Game();
			// Engine.Reset empties PlayerPrefs in memory, so the second run sees the stars only if
			// the first run stored them outside the reset state.
			Engine.Reset();
			// The first run waits out the intro, sends 10 cheats (more than the 8 pairs of a
			// 16-tile board) and waits for the result.
			Host.Run(new StringReader("press Normal\nwait 4.5\n" + string.Concat(Enumerable.Repeat("cheat\n", 10)) + "wait 4\n"), TextWriter.Null);
			Engine.Reset();
			var output = new StringWriter();
			Host.Run(new StringReader("show\n"), output);
			Assert.Contains("UI/Menu/Map0/NormalStar2 [Star] on", output.ToString());
			Assert.DoesNotContain("UI/Menu/Map1/Lock", output.ToString());
		}
		finally {
			Directory.SetCurrentDirectory(previous);
			Directory.Delete(folder, true);
		}
	}

	[Fact]
	public void Job19_CheatRemovesAPairAndBonusAddsTime() {
		var g = new Game();
		g.Play();
		// cheat removes one pair, taking the board from 16 tiles to 14.
		g.Do("cheat");
		Assert.Equal(14, g.Board.GetNumActiveBlocks());
		g.Do("wait 20");
		float before = g.Stage.timerProgressbarSprite.fillAmount;
		// bonus 10 flashes the bar's glow for under 0.3 s and raises the fill by more than 0.1.
		g.Do("bonus 10");
		Assert.True(g.Stage.timerProgressbarGlowSprite.gameObject.activeSelf);
		g.Do("wait 0.3");
		Assert.False(g.Stage.timerProgressbarGlowSprite.gameObject.activeSelf);
		Assert.True(g.Stage.timerProgressbarSprite.fillAmount > before + 0.1f);
	}
}
