using System;

/// <summary>
/// One map as BlockManager reads it with BinaryFormatter: mapBlocks[v, h] holds -1 for an empty
/// cell, else a Global.BlockType.
/// </summary>
[Serializable]
public class MapData {
	public Global.Theme theme;
	public int number;
	public Global.MapDifficulty difficulty;
	public int limitTime;
	public int[,] mapBlocks;

	public int HCount {
		get { return mapBlocks.GetLength(1); }
	}

	public int VCount {
		get { return mapBlocks.GetLength(0); }
	}
}
