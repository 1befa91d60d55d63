using UnityEngine;

/// <summary>
/// The menu: theme and map lists, saved records and lock rules, and a fresh Stage for each round.
/// </summary>
public class MainMenu : MonoBehaviour {
	public static MainMenu Instance;

	public GameObject menuRoot;
	public GameObject stagePrefab;
	public UIThemeItem[] themeItems;
	public UIMapItem[] mapItems;
	public UIPanel fxRootPanel;

	public int selectedThemeIndex;
	public int selectedMapIndex;
	public UIMapItem selectedMapItem;
	public int nextThemeIndex;
	public int nextMapIndex;
	public Global.MapDifficulty nextDifficulty;

	Stage stage;
	Global.MapDifficulty difficulty;
	bool[] lockedThemes;

	void Awake() {
		Instance = this;
	}

	void Start() {
		UIOption.Setting();
		SfxManager.Instance.PlayBGM(SfxBgmType.MainMenu, 1f);

		for(int i = 0; i < themeItems.Length; i++) {
			themeItems[i].SetIndex(i);
			themeItems[i].clickCallback = OnClickTheme;
		}
		UpdateThemeItems();
		ShowMaps(0);
		OnClickMap(0);
	}

	/// <summary>
	/// Refreshes the theme items; a theme that was locked at the last refresh and is open now plays
	/// its unlock glow.
	/// </summary>
	void UpdateThemeItems() {
		bool[] locked = new bool[themeItems.Length];
		for(int i = 0; i < themeItems.Length; i++) {
			locked[i] = IsLockedTheme(i);
			themeItems[i].UpdateInfo();
			themeItems[i].ShowUnlockCondision(locked[i]);
			if(lockedThemes != null && lockedThemes[i] && !locked[i]) {
				themeItems[i].RunUnlockEffect();
			}
		}
		lockedThemes = locked;
	}

	/// <summary>
	/// Fills the map list with the maps of a theme and hides the rest.
	/// </summary>
	void ShowMaps(int themeIndex) {
		selectedThemeIndex = themeIndex;
		int count = GetMapCount(themeIndex);
		for(int i = 0; i < mapItems.Length; i++) {
			mapItems[i].gameObject.SetActive(i < count);
			if(i < count) {
				mapItems[i].SetIndex(i);
				mapItems[i].SetInfo(themeIndex, i);
				mapItems[i].clickCallback = OnClickMap;
			}
		}
	}

	void OnClickTheme(int index) {
		ShowMaps(index);
		OnClickMap(0);
	}

	void OnClickMap(int index) {
		selectedMapIndex = index;
		selectedMapItem = mapItems[index];
		selectedMapItem.OnGlossEffect();
	}

	public void OnClickNormal() {
		StartGame(Global.MapDifficulty.Normal);
	}

	public void OnClickHard() {
		StartGame(Global.MapDifficulty.Hard);
	}

	/// <summary>
	/// Reads the selected map as BlockManager does and starts it on a new Stage, since a Stage
	/// plays only one round.
	/// </summary>
	void StartGame(Global.MapDifficulty _difficulty) {
		difficulty = _difficulty;

		TextAsset btxt = Resources.LoadAll("Blocks/" + ((Global.Theme)selectedThemeIndex).ToString())[selectedMapIndex] as TextAsset;
		System.IO.Stream stream = new System.IO.MemoryStream(btxt.bytes);
		System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter
			= new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		MapData mapData = formatter.Deserialize(stream) as MapData;
		mapData.difficulty = difficulty;

		menuRoot.SetActive(false);

		stage = (Instantiate(stagePrefab) as GameObject).GetComponent<Stage>();
		stage.gameObject.SetActive(true);
		stage.StartGame(mapData, OnExitGame, OnRetryGame, OnNextMapGame);
	}

	void OnExitGame() {
		Destroy(stage.gameObject);
		menuRoot.SetActive(true);
		UpdateThemeItems();
		ShowMaps(selectedThemeIndex);
		OnClickMap(selectedMapIndex);
		SfxManager.Instance.PlayBGM(SfxBgmType.MainMenu, 1f);
	}

	void OnRetryGame() {
		Destroy(stage.gameObject);
		StartGame(difficulty);
	}

	void OnNextMapGame() {
		Destroy(stage.gameObject);
		ShowMaps(nextThemeIndex);
		OnClickMap(nextMapIndex);
		StartGame(nextDifficulty);
	}

	public int GetThemeCount() {
		return NumThemes;
	}

	static int NumThemes {
		get { return System.Enum.GetValues(typeof(Global.Theme)).Length; }
	}

	public int GetMapCount(int themeIndex) {
		return CountMaps(themeIndex);
	}

	static int CountMaps(int themeIndex) {
		if(themeIndex < 0 || NumThemes <= themeIndex) {
			return 0;
		}
		return Resources.LoadAll("Blocks/" + ((Global.Theme)themeIndex).ToString()).Length;
	}

	static string MapKey(int themeIndex, int mapIndex) {
		return string.Format("Map_{0}_{1}", themeIndex, mapIndex);
	}

	static bool HasStar(int themeIndex, int mapIndex) {
		return 0 < PlayerPrefs.GetInt(MapKey(themeIndex, mapIndex) + "_Normal", 0)
			|| 0 < PlayerPrefs.GetInt(MapKey(themeIndex, mapIndex) + "_Hard", 0);
	}

	/// <summary>
	/// Theme 0 is open; a later theme opens once the last map of the theme before it has a star.
	/// Past the last theme there is nothing to unlock.
	/// </summary>
	public static bool IsLockedTheme(int themeIndex) {
		if(themeIndex <= 0 || NumThemes <= themeIndex) {
			return false;
		}
		return !HasStar(themeIndex - 1, CountMaps(themeIndex - 1) - 1);
	}

	/// <summary>
	/// Maps of a locked theme are locked; map 0 of an open theme is open, and a later map opens
	/// once the map before it has a star. Past the last map there is nothing to unlock.
	/// </summary>
	public static bool IsLockedMap(int themeIndex, int mapIndex) {
		if(IsLockedTheme(themeIndex)) {
			return true;
		}
		if(mapIndex <= 0 || CountMaps(themeIndex) <= mapIndex) {
			return false;
		}
		return !HasStar(themeIndex, mapIndex - 1);
	}

	/// <summary>
	/// Whether the theme is open.
	/// </summary>
	public static bool GetMapInfo(int themeIndex) {
		return !IsLockedTheme(themeIndex);
	}

	/// <summary>
	/// False for a locked map; else true with its saved stars per difficulty.
	/// </summary>
	public static bool GetMapInfo(int themeIndex, int mapIndex, ref int normal, ref int hard) {
		if(IsLockedMap(themeIndex, mapIndex)) {
			return false;
		}
		normal = PlayerPrefs.GetInt(MapKey(themeIndex, mapIndex) + "_Normal", 0);
		hard = PlayerPrefs.GetInt(MapKey(themeIndex, mapIndex) + "_Hard", 0);
		return true;
	}

	public static void SetMapInfo(int themeIndex, int mapIndex, int normal, int hard) {
		PlayerPrefs.SetInt(MapKey(themeIndex, mapIndex) + "_Normal", normal);
		PlayerPrefs.SetInt(MapKey(themeIndex, mapIndex) + "_Hard", hard);
	}
}
