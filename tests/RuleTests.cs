/*
 * xUnit tests that check the game's pairing, hint, map-loading, shuffle, star, lock and
 * score-count rules on real BlockManager boards and on a scripted Game. Board turns rows of
 * characters into a loaded board, and Pair wraps IsPair for two cells. Every test constructs a
 * Game before building boards or reading MainMenu state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on.
/// </summary>
public class RuleTests {
	/// <summary>
	/// A board of the game's own BlockManager: '.' empty, '#' fixed, a letter a tile of that pattern.
	/// </summary>
	static BlockManager Board(params string[] rows) {
		// With no rows the manager is returned with nothing loaded, so the caller loads a theme
		// map itself, as Job20 and the shuffle test do.
		var manager = new GameObject("Board").AddComponent<BlockManager>();
		manager.blockPrefab = MainMenu.Instance.stagePrefab.GetComponent<Stage>().blockManagerGame.blockPrefab;
		if(rows.Length == 0) return manager;
		// Width comes from the first row, so every row must be at least that long.
		var cells = new int[rows.Length, rows[0].Length];
		for(int v = 0; v < rows.Length; v++) {
			// Letters become 0 like any tile, for example ".a#" gives -1, 0, 1.
			for(int h = 0; h < rows[0].Length; h++) cells[v, h] = rows[v][h] == '.' ? -1 : rows[v][h] == '#' ? 1 : 0;
		}
		// The pattern of each letter is set after Load, since the blocks exist only once the map
		// is loaded.
		manager.Load(new MapData { mapBlocks = cells });
		for(int v = 0; v < rows.Length; v++) {
			for(int h = 0; h < rows[0].Length; h++) {
				// GetBlock takes the column first, then the row; 'a' gives 0 and 'c' gives 2.
				if(char.IsLetter(rows[v][h])) manager.GetBlock(h, v).Index = rows[v][h] - 'a';
			}
		}
		return manager;
	}

	static bool Pair(BlockManager board, int h0, int v0, int h1, int v1) {
		return board.IsPair(board.GetBlock(h0, v0), board.GetBlock(h1, v1));
	}

	[Fact]
	public void PairRuleAllowsAtMostThreeSegmentsThroughEmptyCells() {
		new Game();
		var straight = Board("......", ".a..a.", "......");
		Assert.True(Pair(straight, 1, 1, 4, 1));
		// A block never pairs with itself.
		Assert.False(Pair(straight, 1, 1, 1, 1));
		// The route bends around b and uses the empty border, so it has at most three segments.
		Assert.True(Pair(Board(".....", ".a...", "..b..", "...a.", "....."), 1, 1, 3, 3));
		// The b between the two a tiles forces a detour through the empty row above.
		Assert.True(Pair(Board(".....", ".aba.", "....."), 1, 1, 3, 1));
		// Fixed cells wall each tile in, so there is no route at all.
		Assert.False(Pair(Board("#####", "#a#a#", "#####"), 1, 1, 3, 1));
		// Every route around these fixed cells needs more than three segments.
		Assert.False(Pair(Board("......", ".a#...", ".##.#.", "...#a.", "......"), 1, 1, 4, 3));
		// Neighbours with different letters never pair.
		Assert.False(Pair(Board("....", ".ab.", "...."), 1, 1, 2, 1));
	}

	[Fact]
	public void HintAndRemovableCountFindOnlyReachablePairs() {
		new Game();
		// Fixed cells enclose both c tiles, so only the two a and the two b tiles, four in all,
		// can be removed.
		var board = Board(".......", ".aa.bb.", ".......", "#######", "#c#####", "###c###", "#######");
		Assert.Equal(4, board.GetNumRemovableBlocks());
		PairIndex[] hint = board.GetHintBlocks();
		Assert.Equal(board.GetBlock(hint[0]).Index, board.GetBlock(hint[1]).Index);
		// Index 2 is the enclosed c pattern, which the hint must skip.
		Assert.NotEqual(2, board.GetBlock(hint[0]).Index);
		Assert.NotSame(board.GetBlock(hint[0]), board.GetBlock(hint[1]));

		var stuck = Board("#######", "#c#####", "###c###", "#######");
		Assert.Equal(0, stuck.GetNumRemovableBlocks());
		// With no reachable pair the hint is null.
		Assert.Null(stuck.GetHintBlocks());
	}

	[Fact]
	public void Job20_LoadReadsAThemeMapAndTurnsOneFixedCellIntoATileOnlyForAnOddCount() {
		new Game();
		var odd = Board();
		odd.Load(Global.Theme.Theme2, Resources.LoadAll("Blocks/Theme2")[0]);
		Assert.Equal(Global.Theme.Theme2, odd.mapData.theme);
		Assert.Equal(0, odd.mapData.number);
		Assert.DoesNotContain(1, odd.mapData.mapBlocks.Cast<int>());
		// The odd count of the first Theme2 map leaves no fixed cell.
		Assert.Equal(12, odd.GetNumActiveBlocks());

		var even = Board();
		even.Load(Global.Theme.Theme1, Resources.LoadAll("Blocks/Theme1")[1]);
		Assert.Equal(1, even.mapData.number);
		// An even count leaves the map's fixed cells as they are.
		Assert.Equal(2, even.mapData.mapBlocks.Cast<int>().Count(c => c == 1));
		Assert.Equal(22, even.GetNumActiveBlocks());
	}

	[Fact]
	public void ShuffleDealsFourteenKindsOnNormalAndUpToTwentyOnHard() {
		new Game();
		var board = Board();
		board.Load(Global.Theme.Theme2, Resources.LoadAll("Blocks/Theme2")[1]);
		board.Shuffle(true);
		Assert.Equal(14, board.GetActiveBlocks().Select(b => b.Index).Distinct().Count());
		board.mapData.difficulty = Global.MapDifficulty.Hard;
		board.Shuffle(true);
		Assert.Equal(18, board.GetActiveBlocks().Select(b => b.Index).Distinct().Count());
	}

	[Fact]
	public void ResultStarsFollowTheShareOfTimeLeft() {
		var g = new Game();
		g.Play();
		// After these commands the clear earns two stars, saved under the Normal key of theme 0,
		// map 0.
		g.Do("bonus -33", "wait 0.3");
		g.Clear();
		g.Do("wait 4");
		Assert.Equal("[Star] on", g.Shown(Game.Over + "Star1"));
		Assert.Equal("[Star] off", g.Shown(Game.Over + "Star2"));
		Assert.Equal(2, PlayerPrefs.GetInt("Map_0_0_Normal"));

		g = new Game();
		g.Play();
		g.Do("bonus -54", "wait 0.3");
		g.Clear();
		g.Do("wait 4");
		Assert.Equal("[Star] off", g.Shown(Game.Over + "Star0"));
		Assert.Equal(0, PlayerPrefs.GetInt("Map_0_0_Normal"));
		// With no stars the next map stays locked and Next is disabled.
		Assert.Null(g.Shown(Game.Over + "OpenMessage"));
		Assert.Contains("(disabled)", g.Shown(Game.Over + "Next"));
		Assert.True(MainMenu.IsLockedMap(0, 1));
	}

	[Fact]
	public void LockRulesHoldUpToTheLastMapAndTheLastTheme() {
		new Game();
		Assert.False(MainMenu.IsLockedTheme(0));
		Assert.True(MainMenu.IsLockedTheme(1));
		Assert.False(MainMenu.IsLockedTheme(2));
		Assert.True(MainMenu.IsLockedMap(0, 1));
		Assert.False(MainMenu.IsLockedMap(0, 2));
		Assert.True(MainMenu.IsLockedMap(1, 0));
		int normal = 0, hard = 0;
		Assert.False(MainMenu.GetMapInfo(1, 0, ref normal, ref hard));
		Assert.Equal(0, MainMenu.Instance.GetMapCount(2));
		// One Hard star on map 0 of theme 0 is enough to open map 1.
		MainMenu.SetMapInfo(0, 0, 0, 1);
		Assert.False(MainMenu.IsLockedMap(0, 1));
		Assert.True(MainMenu.IsLockedTheme(1));
		// A star on the last map of theme 0 opens theme 1 and its first map.
		MainMenu.SetMapInfo(0, 1, 1, 0);
		Assert.False(MainMenu.IsLockedTheme(1));
		Assert.False(MainMenu.IsLockedMap(1, 0));
		Assert.True(MainMenu.IsLockedMap(1, 1));

		// The last map of the last theme has no next map.
		var g = new Game(() => {
			MainMenu.SetMapInfo(0, 0, 1, 0);
			MainMenu.SetMapInfo(0, 1, 1, 0);
			MainMenu.SetMapInfo(1, 0, 1, 0);
		});
		// Map 1 of theme 1 is the last playable map, since theme 2 has no maps.
		g.Do("press Theme1", "press Map1");
		g.Play();
		g.Clear();
		g.Do("wait 4");
		Assert.Equal(3, PlayerPrefs.GetInt("Map_1_1_Normal"));
		Assert.Equal(-1, MainMenu.Instance.nextThemeIndex);
		Assert.Null(g.Shown(Game.Over + "OpenMessage"));
		Assert.Contains("(disabled)", g.Shown(Game.Over + "Next"));
	}

	[Fact]
	public void ScoreCountQueuesValuesThatArriveDuringACount() {
		var g = new Game();
		g.Play();
		// Two cheats push two score changes in quick succession.
		g.Do("cheat", "cheat");
		var seen = new List<int>();
		// Ninety steps of about a 60th of a second each sample the label while it counts.
		for(int i = 0; i < 90; i++) {
			g.Do("wait 0.0167");
			seen.Add(int.Parse(g.Stage.scoreLabel.text.Replace(",", "")));
		}
		Assert.Equal(seen.OrderBy(s => s), seen);
		Assert.Contains(200, seen);
		// A value between 200 and 400 shows that the second change is counted up rather than
		// jumped to.
		Assert.Contains(seen, s => 200 < s && s < 400);
		Assert.Equal(400, seen.Last());
	}
}
