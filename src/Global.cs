using UnityEngine;

/// <summary>
/// Game-wide types, rules and state shared by the menu and the stage.
/// </summary>
public static class Global {
	public delegate void VoidDelegate();

	public enum MapDifficulty {
		Normal,
		Hard
	}

	/// <summary>
	/// Map cells hold -1 for empty, else the block type.
	/// </summary>
	public enum BlockType {
		Normal = 0,
		Fixed = 1
	}

	/// <summary>
	/// Names start with "Theme": Stage strips those 5 letters for its label, and BlockManager uses
	/// the name as the map folder.
	/// </summary>
	public enum Theme {
		Theme1,
		Theme2
	}

	/// <summary>
	/// Pattern containers Pattern00 to Pattern02; option 3 picks one of them at random.
	/// </summary>
	public const int NumPatterns = 3;
	public const int RandomPatternIndex = 3;

	public static readonly Color NormalColor = Color.green;
	public static readonly Color HardColor = Color.red;

	/// <summary>
	/// Seconds the camera takes to refit after a match.
	/// </summary>
	public const float CloseInOutTime = 0.5f;

	public static bool ignoreBackButton = false;
	public static int playingCount = 0;
	public const int numADSFull = 3;

	public static void Shuffle(int[] values) {
		for(int i = values.Length - 1; i > 0; i--) {
			int j = Random.Range(0, i + 1);
			int tmp = values[i];
			values[i] = values[j];
			values[j] = tmp;
		}
	}

	public static float GetGameTime(int limitTime) {
		return limitTime;
	}

	public static int GetNumHint(MapDifficulty difficulty) {
		return difficulty == MapDifficulty.Normal ? 3 : 1;
	}

	public static int GetNumShuffle(MapDifficulty difficulty) {
		return difficulty == MapDifficulty.Normal ? 3 : 1;
	}
}
