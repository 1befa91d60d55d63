/*
 * Runs one round of a pair-matching block puzzle. StartGame loads the map into blockManagerGame
 * and starts the _Start coroutine. _Start shuffles until a removable pair exists, plays the
 * Ready/Go intro, then turns on input, the countdown timer and the _UpdateCAM camera framing.
 * Blocks report selections and matched pairs back through callbacks; each match adds score, plays
 * effects, reframes the camera and reshuffles when no pair remains. ShowGameOverPopup ends the
 * round once, on a cleared board, on time running out or on a failed reshuffle, and the exit
 * buttons restore the saved camera before calling the callbacks given to StartGame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Stage : MonoBehaviour {
	public UIPanel uiRootPanel;

	/// <summary>
	/// Holds the playable board; blockManagerReady and blockManagerGo only show the intro words and
	/// are deactivated after their animation.
	/// </summary>
	public BlockManager blockManagerGame;
	public BlockManager blockManagerReady;
	public BlockManager blockManagerGo;

	public GameObject backgroundSprite;

	public MapData mapData;

	// UI
	public UILabel mapNameLabel;
	public UILabel scoreLabel;
	public UILabel timerLabel;
	public UISprite[] starSprites;

	public UILabel difficultyLabel;
	public UILabel remainLabel;
	public UILabel removableLabel;

	public UISprite timerProgressbarSprite;
	public UISprite timerProgressbarGlowSprite;
	public UIButton hintButton;
	public UIButton shuffleButton;
	public UILabel numHintLabel;
	public UILabel numShuffleLabel;
	public UIWidget uiTopAnchor;
	public UISprite shuffleArrowSprite;
	public GameObject disableBackObj;

	// Start
	public UIPanel uiStartPanel;
	public UILabel startDifficultyLabel;
	public UISprite themeSprite;
	public UILabel levelLabel;

	// Effect
	public GameObject fxPairPrefab;
	/// <summary>
	/// Pool of two particle systems, one for each block of a matched pair, reused on every match.
	/// </summary>
	ParticleSystem[] fxPairs;
	public GameObject fxLinePrefab;
	/// <summary>
	/// Pool of twenty line particle systems; _MatchPair uses one per segment of a pair's connecting
	/// path, in order from index 0.
	/// </summary>
	ParticleSystem[] fxRemoveLines;

	int numHint = 0;
	int numShuffle = 0;
	int score = 0;
	/// <summary>
	/// The setter also refreshes the "(n)" label and enables the button only while n is above zero,
	/// so assigning 0 greys it out.
	/// </summary>
	public int NumHint {
		get {
			return numHint;
		}
		set {
			numHint = value;
			numHintLabel.text = string.Format("({0})", value.ToString());
			hintButton.isEnabled = (0 < numHint);
		}
	}
	public int NumShuffle {
		get {
			return numShuffle;
		}
		set {
			numShuffle = value;
			numShuffleLabel.text = string.Format("({0})", value.ToString());
			shuffleButton.isEnabled = (0 < numShuffle);
		}
	}
	/// <summary>
	/// The setter hands the new total, not the increment, to the label's TweenCount.
	/// </summary>
	public int Score {
		get {
			return score;
		}
		set {
			score = value;
			scoreLabel.GetComponent<TweenCount>().AddCount(score);
		}
	}

	public float maxGameTime = 0f;
	/// <summary>
	/// Seconds left on the countdown; filled to maxGameTime when the countdown starts and raised by
	/// _AddBonusTime.
	/// </summary>
	float curGameTime = 0f;

	public UIGameOver uiGameOver;
	public bool bGameOver = false;

	// Pause
	public GameObject uiPauseDialog;
	public UIButton pauseButton;

	bool bStarted = false;

	delegate void ClearHintDelegate();
	/// <summary>
	/// Set by OnClickHint to undo the current hint highlight; ClearHint calls it once and then
	/// drops it.
	/// </summary>
	ClearHintDelegate ClearHintCallback = null;

	// Camera
	Vector3 saveCamPos;
	float saveOrthoSize;

	/// <summary>
	/// Makes the first camera move take 1 second; later moves use Global.CloseInOutTime.
	/// </summary>
	bool bFirstRun = true;

	// UI callbacks
	public Global.VoidDelegate exitGameCallback;
	public Global.VoidDelegate retryGameCallback;
	public Global.VoidDelegate nextMapGameCallback;

	void Awake() {
		// Pushes the top bar 250 units off its anchor; _ShowMenus slides it back to 0 after the
		// intro.
		uiTopAnchor.topAnchor.absolute = 250;
		shuffleArrowSprite.gameObject.SetActive(false);

		disableBackObj.SetActive(false);

		// Hint, shuffle and pause stay disabled until _Start finishes the intro.
		hintButton.isEnabled = false;
		shuffleButton.isEnabled = false;

		pauseButton.isEnabled = false;

		uiStartPanel.gameObject.SetActive(false);

		// Effect

		var fx = transform.FindChild("FX");

		fxPairs = new ParticleSystem[2];
		for(int i = 0; i < fxPairs.Length; i++) {
			fxPairs[i] = ((GameObject)Instantiate(fxPairPrefab)).GetComponent<ParticleSystem>();
			fxPairs[i].transform.parent = fx.transform;
		}

		// Twenty line effects are created up front, so a path can show at most twenty segments.
		fxRemoveLines = new ParticleSystem[20];
		for(int i = 0; i < fxRemoveLines.Length; i++) {
			fxRemoveLines[i] = ((GameObject)Instantiate(fxLinePrefab)).GetComponent<ParticleSystem>();
			fxRemoveLines[i].transform.parent = fx.transform;
		}
	}

	void Start() {
		// Any playing background music is stopped here; the game BGM starts at the end of _Start.
		SfxManager.Instance.StopBGM(1.5f);
	}

	/// <summary>
	/// Runs forever every 0.1 s, fitting the camera around the non-empty blocks. It is started and
	/// stopped by name so _MatchPair can restart it and _ExitGame can stop it.
	/// </summary>
	IEnumerator _UpdateCAM() {
		var mainCAM = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		var nearCAM = GameObject.FindGameObjectWithTag("NearCamera").GetComponent<Camera>();
		var farCAM = GameObject.FindGameObjectWithTag("FarCamera").GetComponent<Camera>();

		float screenWide = 720f;
		float screenHite = 1280f;

		// The start of the current zoom is tracked across passes and updated after each finished
		// move.
		float orthoSize = mainCAM.orthographicSize;

		int VCount = blockManagerGame.MapVCount;
		int HCount = blockManagerGame.MapHCount;

		float blockWide = blockManagerGame.blockSize.x;
		float blockHite = blockManagerGame.blockSize.y;

		while(true) {
			float xMin = 9999f;
			float xMax = -9999f;

			float yMin = 9999f;
			float yMax = -9999f;

			Block block = null;

			// Builds the bounding box of the non-empty blocks from their origin plus offset,
			// padding each block by half its size.
			for(int v = 0; v < VCount; v++) {
				for(int h = 0; h < HCount; h++) {
					block = blockManagerGame.blockList[v, h];

					float x = block.originPosition.x + block.offset.x;
					float y = block.originPosition.y + block.offset.y;

					if(!block.IsEmpty) {
						xMin = Mathf.Min(xMin, x - blockWide * 0.5f);
						yMin = Mathf.Min(yMin, y - blockHite * 0.5f);

						xMax = Mathf.Max(xMax, x + blockWide * 0.5f);
						yMax = Mathf.Max(yMax, y + blockHite * 0.5f);
					}
				}
			}

			// A 30-unit margin on every side keeps the edge blocks clear of the screen border.
			xMin -= 30f;
			yMin -= 30f;

			xMax += 30f;
			yMax += 30f;

			// The width is clamped to at least 520 and turned into a portrait height at a 1280:720
			// ratio. For example, a 400-wide box padded to 460 becomes 520, giving a height of
			// about 924 and an ortho size of about 462. The box height plus 210 for UI, halved,
			// can still raise that ortho size if the board is tall.
			float newWide = xMax - xMin;
			newWide = Mathf.Max(520f, newWide);

			float newHite = (1280f / 720f) * newWide;

			float newOrthoSize = newHite * 0.5f;

			newHite = (yMax - yMin + 210f) * 0.5f;

			newOrthoSize = Mathf.Max(newOrthoSize, newHite);

			// A move is animated only when the clamped width differs from the last framed width,
			// which starts at 720. Passes where the board width is unchanged leave the camera
			// alone.
			if(newWide != screenWide) {
				float newCamPosX = Mathf.Lerp(xMax, xMin, 0.5f);
				float newCamPosY = Mathf.Lerp(yMax, yMin, 0.5f);

				Vector3 camPos = mainCAM.transform.position;

				float curTime = 0f;
				float endTime = bFirstRun ? 1.0f : Global.CloseInOutTime;
				bFirstRun = false;

				while(curTime < endTime) {
					// Sine ease-out: f rises from 0 to 1 over endTime, fast at first and slowing
					// toward the end.
					float f = Mathf.Sin(Mathf.PI * 0.5f * curTime / endTime);

					float ortho = Mathf.Lerp(orthoSize, newOrthoSize, f);

					mainCAM.orthographicSize = ortho;

					Vector3 newPos = camPos;
					newPos.x = Mathf.Lerp(camPos.x, newCamPosX, f);
					newPos.y = Mathf.Lerp(camPos.y, newCamPosY, f);
					mainCAM.transform.position = newPos;

					curTime += Time.smoothDeltaTime;

					yield return null;
				}
				mainCAM.orthographicSize = newOrthoSize;

				screenWide = newWide;
				screenHite = newHite;

				orthoSize = newOrthoSize;
			}

			yield return new WaitForSeconds(0.1f);
		}
	}

	public void StartGame(MapData _mapData, Global.VoidDelegate _exitGameCallback, Global.VoidDelegate _retryGameCallback, Global.VoidDelegate _nextMapGameCallback) {
		mapData = _mapData;

		exitGameCallback = _exitGameCallback;
		retryGameCallback = _retryGameCallback;
		nextMapGameCallback = _nextMapGameCallback;

		// The map is loaded synchronously, so the coroutine below already sees its blocks.
		blockManagerGame.Load(mapData);

		StartCoroutine(_Start());
	}

	IEnumerator _Start() {
		blockManagerGame.Show(false);
		blockManagerReady.Show(false);
		blockManagerGo.Show(false);

		blockManagerGame.OnSelectBlockCallback = OnSelectBlockCallback;
		blockManagerGame.OnMatchPairCallback = OnMatchPairCallback;

		// Runs up to five rounds of five instant shuffles and stops at the first round that leaves
		// a removable pair. After five failed rounds the intro continues anyway.
		int count = 0;
		while(count < 5) {
			for(int i = 0; i < 5; i++) {
				blockManagerGame.Shuffle(true);
			}

			if(0 < blockManagerGame.GetNumRemovableBlocks()) break;
			count++;
		}

		MapData mapData = blockManagerGame.mapData;

		curGameTime = 0f;
		maxGameTime = Global.GetGameTime(mapData.limitTime);
		Score = 0;

		NumHint = Global.GetNumHint(mapData.difficulty);
		NumShuffle = Global.GetNumShuffle(mapData.difficulty);
		// The setters turn the buttons on; they stay off until the intro ends.
		hintButton.isEnabled = false;
		shuffleButton.isEnabled = false;

		timerProgressbarSprite.fillAmount = 0f;
		timerLabel.text = "00:00";

		// The label shows the theme enum name without its first five characters, then a 1-based
		// map number; map number 0 shows as 1.
		mapNameLabel.text = string.Format("{0}-{1}", mapData.theme.ToString().Substring(5, mapData.theme.ToString().Length - 5), mapData.number + 1);

		difficultyLabel.text = mapData.difficulty.ToString();
		switch(mapData.difficulty) {
			case Global.MapDifficulty.Normal:
				difficultyLabel.color = Global.NormalColor;
				break;
			case Global.MapDifficulty.Hard:
				difficultyLabel.color = Global.HardColor;
				break;
		}

		uiGameOver.gameObject.SetActive(false);
		uiPauseDialog.SetActive(false);

		yield return new WaitForSeconds(1.0f);

		ShowStart(mapData.difficulty, (int)mapData.theme, mapData.number);

		// Both intro boards are raised 100 units above their stored offset before they are shown.
		blockManagerReady.offset += new Vector2(0.0f, 100.0f);
		blockManagerGo.offset += new Vector2(0.0f, 100.0f);

		SfxManager.Instance.PlaySE(SfxSeType.Ready);
		blockManagerReady.Show(true);
		// Ready blocks fade in and rise from 100 below, each column h delayed by 0.015*h s, so
		// column 10 starts 0.15 s after column 0.
		for(int h = 0; h < blockManagerReady.MapHCount; h++) {
			for(int v = 0; v < blockManagerReady.MapVCount; v++) {
				Block block = blockManagerReady.blockList[v, h];
				if(block != null && !block.IsEmpty) {
					block.Alpha = 0.0f;
					block.OnFadeEffect(0.0f, 1.0f, 0.015f * h, 0.2f);
					block.OnUpOrDownEffect(-100.0f, 0.0f, 0.015f * h, 0.15f);
				}
			}
		}

		yield return new WaitForSeconds(0.9f);

		blockManagerReady.gameObject.SetActive(false);

		SfxManager.Instance.PlaySE(SfxSeType.Go);
		blockManagerGo.Show(true);
		for(int h = 0; h < blockManagerGo.MapHCount; h++) {
			for(int v = 0; v < blockManagerGo.MapVCount; v++) {
				Block block = blockManagerGo.blockList[v, h];
				if(block != null && !block.IsEmpty) {
					block.Alpha = 0.0f;
					block.OnFadeEffect(0.0f, 1.0f, 0.015f * h, 0.2f);
					block.OnUpOrDownEffect(-100.0f, 0.0f, 0.015f * h, 0.15f);
				}
			}
		}

		yield return new WaitForSeconds(0.9f);

		HideStart();

		blockManagerGo.gameObject.SetActive(false);

		// The camera is saved before _UpdateCAM starts moving it, so this is the framing _ExitGame
		// returns to.
		Camera mainCAM = Camera.main;
		saveOrthoSize = mainCAM.orthographicSize;
		saveCamPos = mainCAM.transform.position;

		StartCoroutine("_UpdateCAM");

		SfxManager.Instance.PlaySE(SfxSeType.Start);
		blockManagerGame.Show(true);
		for(int v = 0; v < blockManagerGame.MapVCount; v++) {
			for(int h = 0; h < blockManagerGame.MapHCount; h++) {
				Block block = blockManagerGame.blockList[v, h];
				if(block != null && !block.IsEmpty) {
					block.UpdateTransform();

					Vector3 blockPos = block.gameObject.transform.position;
					blockPos.z = 0.0f;
					
					// Both the wave and the fade-in are delayed by the block's distance from the
					// world origin divided by 1000. A block 500 units out starts 0.5 s later, so
					// the board appears as a ripple spreading outward.
					float dist = Vector3.Distance(Vector3.zero, blockPos);

					block.OnZWaveEffect(10.0f, 10, dist / 1000.0f, 2.0f);

					block.Alpha = 0.0f;
					block.OnFadeEffect(0.0f, 1.0f, (dist / 1000.0f), 0.2f);
				}
			}
		}

		UpdateInfo();
		ShowMenus();
		// Input and buttons wait one more second so the reveal ripple can play before play begins.
		yield return new WaitForSeconds(1.0f);
		blockManagerGame.bInputEnable = true;
		hintButton.isEnabled = true;
		shuffleButton.isEnabled = true;
		pauseButton.isEnabled = true;

		StartProgressbar();

		SfxManager.Instance.PlayBGM(SfxBgmType.Game, 0f);

		bStarted = true;
		if(mapData.difficulty == Global.MapDifficulty.Hard) {
			float waveSize = 15f;
			// Random.Range on ints excludes the upper bound, so Hard maps get a horizontal or a
			// vertical wave with equal chance.
			if(Random.Range(0, 2) == 0) {
				blockManagerGame.SetGlobalHoriWave(1f, 1f, waveSize);
			}
			else {
				blockManagerGame.SetGlobalVertWave(1f, 1f, waveSize);
			}
		}
	}

	/// <summary>
	/// Removes the current hint pair by calling the match callback directly with a null path, so no
	/// line effects play. Explosions at both block positions stand in for the wave effect.
	/// </summary>
	public void CheatPairBlocks() {
		var pairList = blockManagerGame.GetHintBlocks();
		if(pairList != null) {
			blockManagerGame.OnMatchPairCallback(blockManagerGame.GetBlock(pairList[0]), blockManagerGame.GetBlock(pairList[1]),
				null, Vector3.zero, (Vector3 pos0, Vector3 pos1) => {
				blockManagerGame.SetExplosion(pos0, 20f, 200f);
				blockManagerGame.SetExplosion(pos1, 20f, 200f);
			});
		}
	}

	void OnApplicationPause() {
		// Opens the pause dialog when Unity sends the pause message, unless the round is over;
		// OnClickPause ignores the call if the dialog is already open.
		if(!bGameOver) {
			OnClickPause();
		}
	}

	void Update() {
		// Escape is honoured only after the intro, outside an exit transition and before game
		// over.
		if(Input.GetKeyDown(KeyCode.Escape) && bStarted && !Global.ignoreBackButton && !bGameOver) {
			SfxManager.Instance.PlaySE(SfxSeType.ButtonClick);
			OnClickPause();
		}
	}
	
	public void OnClickHint() {
		// Any previous highlight is cleared first. A hint is spent only when GetHintBlocks returns
		// a pair; a null result keeps the count.
		if(0 < NumHint) {
			ClearHint();

			var pairList = blockManagerGame.GetHintBlocks();
			if(pairList != null) {
				SfxManager.Instance.PlaySE(SfxSeType.Hint);
				NumHint--;

				Block block0 = blockManagerGame.GetBlock(pairList[0]);
				Block block1 = blockManagerGame.GetBlock(pairList[1]);

				block0.Hint = true;
				block1.Hint = true;

				// The undo closure captures pairList and both blocks; block0 is fetched again by
				// index when it runs.
				ClearHintCallback = delegate() {
					block0 = blockManagerGame.GetBlock(pairList[0]);

					block0.Hint = false;
					block1.Hint = false;
				};
			}
		}
	}
	
	public void ClearHint() {
		if(ClearHintCallback != null) {
			ClearHintCallback();
		}
		// Cleared after running so a second ClearHint does nothing.
		ClearHintCallback = null;
	}

	public void ClearSelected() {
		for(int v = 0; v < blockManagerGame.MapVCount; v++) {
			for(int h = 0; h < blockManagerGame.MapHCount; h++) {
				Block block = blockManagerGame.blockList[v, h];

				if(block != null && !block.IsEmpty) {
					block.Selected = false;
				}
			}
		}
	}

	/// <summary>
	/// The shuffle counter is spent here; the automatic reshuffle from _MatchPair goes straight to
	/// _ShuffleMap without using a shuffle.
	/// </summary>
	public void OnClickShuffle() {
		if(0 < NumShuffle) {
			SfxManager.Instance.PlaySE(SfxSeType.Shuffle);
			NumShuffle--;

			StartCoroutine(_ShuffleMap());
		}
	}

	IEnumerator _ShuffleMap() {
		ClearHint();
		ClearSelected();

		// Input is blocked and running block coroutines are stopped before blocks move, so no
		// selection or effect runs during the shuffle.
		blockManagerGame.bInputEnable = false;

		blockManagerGame.ClearAllCoroutines();

		// Each round is five animated shuffles 0.05 s apart. After the third round with no
		// removable pair, the round ends as a failure and input stays off.
		int count = 0;
		while(true) {
			for(int i = 0; i < 5; i++) {
				blockManagerGame.Shuffle(false);
				yield return new WaitForSeconds(0.05f);
			}

			if(0 < blockManagerGame.GetNumRemovableBlocks()) break;
			yield return new WaitForSeconds(0.05f);

			count++;
			if(count >= 3) {
				UpdateInfo();
				ShowGameOverPopup(false);
				yield break;
			}
		}

		blockManagerGame.bInputEnable = true;

		UpdateInfo();
	}

	void OnSelectBlockCallback(Block block) {
		block.OnUpAndDownEffect(0.0f, -5.0f, 0.0f, 0.1f);
	}

	void OnMatchPairCallback(Block block0, Block block1, List<PairIndex> pairPath, Vector3 touchPos, BlockManager.WaveEffectDelegage waveEffectCallback) {
		// Both blocks are marked empty at once, before the effect coroutine, so the active-block
		// count below already excludes them. Removing the last pair therefore triggers the success
		// popup.
		block0.IsEmpty = true;
		block1.IsEmpty = true;

		Score += 200;

		if(blockManagerGame.GetNumActiveBlocks() <= 0) {
			ShowGameOverPopup(true);
		}

		StartCoroutine(_MatchPair(block0, block1, pairPath, touchPos, waveEffectCallback));
	}

	IEnumerator _MatchPair(Block block0, Block block1, List<PairIndex> pairPath, Vector3 touchPos, BlockManager.WaveEffectDelegage waveEffectCallback) {
		SfxManager.Instance.PlaySE(SfxSeType.PairBlock);

		if(pairPath != null) {
			// The path is copied so the caller's list is not changed. For adjacent blocks
			// (Manhattan distance 1) it is emptied, leaving one direct segment.
			var newPairPath = new List<PairIndex>(pairPath);

			if(Mathf.Abs(block0.h - block1.h) + Mathf.Abs(block0.v - block1.v) <= 1) {
				newPairPath.Clear();
			}

			// With both end blocks added, a path with two corners has four points and draws three
			// segments.
			newPairPath.Insert(0, new PairIndex(block0.h, block0.v));
			newPairPath.Add(new PairIndex(block1.h, block1.v));

			int iFx = 0;
			for(int i = 0; i < newPairPath.Count - 1; i++) {
				var pair0 = newPairPath[i];
				var pair1 = newPairPath[i + 1];

				// Segments within one row (same v) keep rotation 0; others are turned a quarter
				// turn (PI/2 radians) to run vertically. Each effect is placed at the segment's
				// midpoint.
				if(pair0.v == pair1.v) {
					fxRemoveLines[iFx].startRotation = 0f;
				}
				else {
					fxRemoveLines[iFx].startRotation = Mathf.PI * 0.5f;
				}

				Block b0 = blockManagerGame.GetBlock(pair0);
				Block b1 = blockManagerGame.GetBlock(pair1);

				float x = Mathf.Lerp(b0.transform.position.x, b1.transform.position.x, 0.5f);
				float y = Mathf.Lerp(b0.transform.position.y, b1.transform.position.y, 0.5f);
				float z = Mathf.Lerp(b0.transform.position.z, b1.transform.position.z, 0.5f);
				fxRemoveLines[iFx].transform.position = new Vector3(x, y, z);
				fxRemoveLines[iFx].Play();
				iFx++;
			}
		}

		ClearHint();

		// The blocks' own effect coroutines are stopped before they are hidden, so no running
		// animation overrides the hidden state.
		block0.StopAllCoroutines();
		block1.StopAllCoroutines();

		block0.Selected = false;
		block1.Selected = false;

		block0.IsEmpty = true;
		block1.IsEmpty = true;

		block0.Show = false;
		block1.Show = false;

		fxPairs[0].transform.position = block0.transform.position;
		fxPairs[1].transform.position = block1.transform.position;
		fxPairs[0].Play();
		fxPairs[1].Play();

		waveEffectCallback(block0.transform.position, block1.transform.position);

		UpdateInfo();

		// Restarting the named coroutine makes the camera reframe from the new, smaller board
		// without waiting for the next 0.1 s pass.
		StopCoroutine("_UpdateCAM");
		StartCoroutine("_UpdateCAM");

		// If blocks remain but no pair can be removed, a free reshuffle starts automatically.
		if((0 < blockManagerGame.GetNumActiveBlocks()) && (blockManagerGame.GetNumRemovableBlocks() <= 0)) {
			StartCoroutine(_ShuffleMap());
		}

		yield return null;
	}

	void ShowMenus() {
		StartCoroutine(_ShowMenus());
	}

	IEnumerator _ShowMenus() {
		float curTime = 0f;
		float endTime = 1f;

		while(curTime < endTime) {
			float f = Mathf.Sin(Mathf.PI * 0.5f * curTime / endTime);
			// Eases the top bar from the 250-unit offset set in Awake down to 0 over one second.
			uiTopAnchor.topAnchor.absolute = (int)(250 * (1f - f));
			curTime += Time.smoothDeltaTime;
			yield return null;
		}
		uiTopAnchor.topAnchor.absolute = 0;
	}

	void StartProgressbar() {
		StartCoroutine(_StartProgressbar());
	}

	/// <summary>
	/// First fills the bar over one second while the label counts up to the full time, then counts
	/// down frame by frame.
	/// </summary>
	IEnumerator _StartProgressbar() {
		float curTime = 0.0f;
		float endTime = 1.0f;
		while(curTime < endTime) {
			float f = Mathf.Sin(Mathf.PI * 0.5f * curTime / endTime);
			timerProgressbarSprite.fillAmount = f;
			float time = maxGameTime * f;
			timerLabel.text = string.Format("{0}:{1}", ((int)time  / 60).ToString("00"), ((int)time % 60).ToString("00"));

			curTime += Time.smoothDeltaTime;

			yield return null;
		}

		timerProgressbarSprite.fillAmount = 1f;
		timerLabel.text = string.Format("{0}:{1}", ((int)maxGameTime  / 60).ToString("00"), ((int)maxGameTime % 60).ToString("00"));

		curGameTime = maxGameTime;
		while(0.0f < curGameTime) {
			// The countdown holds while a bonus animation runs, so _AddBonusTime alone changes
			// curGameTime during that time.
			while(isBonusTimeEffect) {
				yield return null;
			}

			// After game over the remaining time stops falling, so the value later passed to
			// uiGameOver.Open stays put.
			if(!bGameOver) {
				curGameTime -= Time.smoothDeltaTime;
			}

			timerProgressbarSprite.fillAmount = curGameTime / maxGameTime;
			// One second is added before truncating, so 59.3 s left shows 01:00 and the label
			// reads 00:00 only at the very end.
			timerLabel.text = string.Format("{0}:{1}", ((int)(curGameTime + 1)  / 60).ToString("00"), ((int)(curGameTime + 1) % 60).ToString("00"));

			// The star shown depends on the share of time left. With maxGameTime 100, 60 s plays
			// star 2 on a green bar, 40 s hides star 2 for star 1 on blue, 20 s hides star 1 and
			// plays a warning with star 0 on red, and under 15 s hides all stars.
			if(maxGameTime * 0.5f <= curGameTime) {
				if(!starSprites[2].GetComponent<UITweener>().enabled) {
					starSprites[2].GetComponent<UITweener>().ResetToBeginning();
					starSprites[2].GetComponent<UITweener>().PlayForward();

					timerProgressbarSprite.spriteName = "bar-green-mid";
				}
			}
			else if(maxGameTime * 0.3f <= curGameTime) {
				if(!starSprites[1].GetComponent<UITweener>().enabled) {
					starSprites[2].enabled = false;

					starSprites[1].GetComponent<UITweener>().ResetToBeginning();
					starSprites[1].GetComponent<UITweener>().PlayForward();

					timerProgressbarSprite.spriteName = "bar-blue-mid";
				}
			}
			else if(maxGameTime * 0.15f <= curGameTime) {
				if(!starSprites[0].GetComponent<UITweener>().enabled) {
					SfxManager.Instance.PlaySE(SfxSeType.Warning);
					starSprites[1].enabled = false;

					starSprites[0].GetComponent<UITweener>().ResetToBeginning();
					starSprites[0].GetComponent<UITweener>().PlayForward();

					timerProgressbarSprite.spriteName = "bar-red-mid";
				}
			}
			else {
				foreach(var sp in starSprites) {
					sp.enabled = false;
				}
			}

			yield return null;
		}

		timerProgressbarSprite.fillAmount = 0f;

		// On timeout input is turned off before the failure popup; ShowGameOverPopup returns early
		// if the round already ended.
		blockManagerGame.bInputEnable = false;

		ShowGameOverPopup(false);
	}

	public void AddBonusTime(float time) {
		StartCoroutine(_AddBonusTime(time));
	}

	bool isBonusTimeEffect = false;
	IEnumerator _AddBonusTime(float time) {
		isBonusTimeEffect = true;

		// Both values are fractions of maxGameTime; the target is capped at a full bar. For
		// example, max 120, 60 left and a 30 s bonus give 0.5 to 0.75. The glow bar jumps to the
		// target while the main bar eases up over 0.2 s.
		float tar0Time = curGameTime / maxGameTime;
		float tar1Time = Mathf.Min(curGameTime + time, maxGameTime) / maxGameTime;
		timerProgressbarGlowSprite.fillAmount = tar1Time;

		timerProgressbarGlowSprite.gameObject.SetActive(true);

		float curTime = 0f;
		float endTime = 0.2f;
		while(curTime < endTime) {
			float per = Mathf.Sin(Mathf.PI * 0.5f * curTime / endTime);

			timerProgressbarSprite.fillAmount = tar0Time + (tar1Time - tar0Time) * per;

			curTime += Time.smoothDeltaTime;
			yield return null;
		}

		timerProgressbarGlowSprite.gameObject.SetActive(false);

		timerProgressbarSprite.fillAmount = tar1Time;
		curGameTime += time;

		isBonusTimeEffect = false;
	}

	public void ShowGameOverPopup(bool bSuccess) {
		// bGameOver is checked and set before the coroutine starts, so only the first of several
		// end conditions opens the popup. The same flag also freezes the countdown.
		if(bGameOver) return;

		uiPauseDialog.SetActive(false);
		pauseButton.isEnabled = false;

		bGameOver = true;
		StartCoroutine(_GameOverPopup(bSuccess));
	}

	IEnumerator _GameOverPopup(bool bSuccess) {
		// disableBackObj is shown for 0.7 s before the result appears.
		disableBackObj.SetActive(true);
		yield return new WaitForSeconds(0.7f);
		disableBackObj.SetActive(false);

		if(!bSuccess) {
			SfxManager.Instance.PlaySE(SfxSeType.Fail);
			for(int v = 0; v < blockManagerGame.MapVCount; v++) {
				for(int h = 0; h < blockManagerGame.MapHCount; h++) {
					Block block = blockManagerGame.blockList[v, h];

					if(block != null && !block.IsEmpty) {
						// On failure each block shakes after a random 0 to 0.3 s delay, then drops
						// 0.3 s after that.
						float delay = Random.Range(0.0f, 0.3f);
						block.OnShake(delay, 0.3f, 10.0f);

						block.OnDropYEffect(new Vector3(Random.Range(-700f, 700f), Random.Range(700f, 800f), Random.Range(0f, 100f)), new Vector3(0, -3000, 0), delay + 0.3f);
					}

					if(block.shadowRenderer != null) {
						block.shadowRenderer.enabled = false;
					}
				}
			}
			yield return new WaitForSeconds(1);
		}

		SfxManager.Instance.StopBGM();
		uiGameOver.gameObject.SetActive(true);
		// The remaining time is passed to the result screen along with the exit callback.
		uiGameOver.Open(bSuccess, mapData.difficulty, curGameTime, maxGameTime, exitGameCallback);
	}

	void UpdateInfo() {
		int numActive = blockManagerGame.GetNumActiveBlocks();
		int numRemvable = blockManagerGame.GetNumRemovableBlocks();

		remainLabel.text = numActive.ToString();
		removableLabel.text = numRemvable.ToString();
	}

	void ShowShuffleArrow(bool bShow) {
		if(bShow) {
			shuffleArrowSprite.gameObject.SetActive(true);

			UITweener tween = shuffleArrowSprite.GetComponent<UITweener>();
			// The arrow tween is restarted from its first frame each time it is shown.
			tween.ResetToBeginning();
			tween.PlayForward();
		}
		else {
			shuffleArrowSprite.gameObject.SetActive(false);				
		}
	}

	public void OnClickMainMenu() {
		ClearHint();
		ClearSelected();

		uiGameOver.gameObject.SetActive(false);
		uiPauseDialog.SetActive(false);

		StartCoroutine(_ExitGame(ExitType.MainMenu));
		SfxManager.Instance.StopBGM(0.3f);
	}

	public void OnClickRetry() {
		ClearHint();
		ClearSelected();

		uiGameOver.gameObject.SetActive(false);
		uiPauseDialog.SetActive(false);

		StartCoroutine(_ExitGame(ExitType.Retry));
		SfxManager.Instance.StopBGM(0.3f);
	}

	public void OnClickNextMap() {
		uiGameOver.gameObject.SetActive(false);
		uiPauseDialog.SetActive(false);

		StartCoroutine(_ExitGame(ExitType.NextMap));
		SfxManager.Instance.StopBGM(0.3f);
	}

	public void OnClickContinue() {
		pauseButton.isEnabled = true;

		uiPauseDialog.SetActive(false);

		// Undoes the freeze set by OnClickPause.
		Time.timeScale = 1f;
	}

	public void OnClickPause() {
		// Opening is skipped while the dialog is already active, so repeated Escape or pause
		// messages do not restart its tween.
		if(uiPauseDialog.gameObject.activeSelf) return;

		pauseButton.isEnabled = false;

		uiPauseDialog.SetActive(true);
		TweenScale scale = uiPauseDialog.GetComponent<TweenScale>();
		scale.ResetToBeginning();
		scale.PlayForward();

		// A time scale of 0 freezes the scaled-time waits and Time.smoothDeltaTime-driven
		// animations used throughout, including the countdown.
		Time.timeScale = 0f;
	}

	enum ExitType {
		MainMenu,
		Retry,
		NextMap
	}

	IEnumerator _ExitGame(ExitType exitType) {
		// Blocks the Escape handler in Update for the whole transition and is cleared at the end.
		Global.ignoreBackButton = true;

		StopCoroutine("_UpdateCAM");
		// Time is restored one frame later, because an exit from the pause dialog starts with
		// timeScale 0 and the fade below needs running time.
		yield return null;
		Time.timeScale = 1;

		var mainCAM = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		var nearCAM = GameObject.FindGameObjectWithTag("NearCamera").GetComponent<Camera>();
		var farCAM = GameObject.FindGameObjectWithTag("FarCamera").GetComponent<Camera>();

		for(int v = 0; v < blockManagerGame.MapVCount; v++) {
			for(int h = 0; h < blockManagerGame.MapHCount; h++) {
				Block block = blockManagerGame.blockList[v, h];

				if(block != null && !block.IsEmpty) {
					block.Alpha = 1.0f;
					block.OnFadeEffect(1.0f, 0.0f, 0.0f, 0.5f);
				}
			}
		}

		Vector3 camPos = mainCAM.transform.position;		
		float orthoSize = mainCAM.orthographicSize;

		float curTime = 0.0f;
		float endTime = 0.5f;
		// Over 0.5 s the camera eases back to the framing saved in _Start while the root UI panel
		// fades to alpha 0.
		while(curTime < endTime) {
			float f = Mathf.Sin(Mathf.PI * 0.5f * curTime / endTime);

			mainCAM.orthographicSize = Mathf.Lerp(orthoSize, saveOrthoSize, f);

			Vector3 newPos = camPos;
			newPos.x = Mathf.Lerp(camPos.x, saveCamPos.x, f);
			newPos.y = Mathf.Lerp(camPos.y, saveCamPos.y, f);
			newPos.z = saveCamPos.z;

			mainCAM.transform.position = newPos;

			uiRootPanel.alpha = 1.0f - Mathf.Sin(Mathf.PI * 0.5f * curTime / endTime);

			curTime += Time.smoothDeltaTime;

			yield return null;
		}

		// After the ease the main, near and far cameras are all snapped to the saved framing.
		mainCAM.orthographicSize = saveOrthoSize;
		nearCAM.orthographicSize = saveOrthoSize;
		farCAM.orthographicSize = saveOrthoSize;

		mainCAM.transform.position = saveCamPos;
		nearCAM.transform.position = saveCamPos;
		farCAM.transform.position = saveCamPos;

		// The counter is incremented before the test, so with numADSFull 3 an interstitial shows
		// on the 3rd, 6th, 9th exit. Time scale is set to 1 again after the ad coroutine returns.
		if(++Global.playingCount % Global.numADSFull == 0) {
			Debug.Log("Call interstitial ad");
			yield return StartCoroutine(AdmobManager.instance.ChangeAdCoroutine(AdmobManager.AdType.interstitial));
			Time.timeScale = 1;
		}

		// Exactly one of the three callbacks given to StartGame runs, matching the button that
		// started the exit.
		if(exitType == ExitType.MainMenu) {
			exitGameCallback();
		}
		if(exitType == ExitType.Retry) {
			retryGameCallback();
		}
		if(exitType == ExitType.NextMap) {
			nextMapGameCallback();
		}

		Global.ignoreBackButton = false;
	}

	void ShowStart(Global.MapDifficulty difficulty, int iTheme, int iLevel) {
		uiStartPanel.gameObject.SetActive(true);

		startDifficultyLabel.text = difficulty.ToString();
		switch(difficulty) {
			case Global.MapDifficulty.Normal:
				startDifficultyLabel.color = Global.NormalColor;
				break;
			case Global.MapDifficulty.Hard:
				startDifficultyLabel.color = Global.HardColor;
				break;
		}

		// The theme index is zero-padded to three digits, so theme 7 selects "ThemeIcon007". The
		// level shown is 1-based.
		themeSprite.spriteName = "ThemeIcon" + iTheme.ToString("000");
		themeSprite.MakePixelPerfect();
		levelLabel.text = (iLevel + 1).ToString();
	}

	void HideStart() {
		uiStartPanel.gameObject.SetActive(false);
	}
}
