using UnityEngine;

public enum SfxBgmType{
	MainMenu,
	Game,
	Win,
	Lose
}

/// <summary>
/// The explicit values matter where the sound types are stored or used as indexes.
/// </summary>
public enum SfxSeType{
	ButtonClick	= 0,
	PageSwipe	= 1,
	Ready		= 2,
	Go			= 3,
	Start		= 4,
	SelectBlock	= 5,
	PairBlock	= 6,
	MissSelection=7,
	StarEffect	= 8,
	OpenPopup	= 9,
	Hint		= 10,
	Shuffle		= 11,
	Warning		= 12,
	Succ		= 13,
	Fail		= 14
}
