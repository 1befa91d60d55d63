using System;
using System.IO;
using System.Linq;
using GoogleMobileAds.Common;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh scene built by the example, driven by its typed commands.
/// </summary>
public sealed class Game {
	public const string Top = "Stage(Clone)/UI/TopBar/";
	public const string Over = "Stage(Clone)/UI/GameOver/";
	public readonly StringWriter log = new StringWriter();

	public Game(Action beforeStart = null) {
		Engine.Reset();
		Global.playingCount = 0;
		Global.ignoreBackButton = false;
		AdNetworkClient.FailLoads = 0;
		Console.SetOut(log);
		if(beforeStart != null) beforeStart();
		Host.Start();
	}

	public string Do(params string[] commands) {
		var output = new StringWriter();
		foreach(string command in commands) Host.Execute(command, output);
		return output.ToString();
	}

	/// <summary>
	/// What `show` prints for an object path: a label's "text", a sprite's [name] on or off, a
	/// button's (enabled) state; null when the object is not shown.
	/// </summary>
	public string Shown(string path) {
		var values = Do("show").Split('\n').Where(l => l.StartsWith(path + " ")).Select(l => l.Substring(path.Length + 1).Trim());
		return values.Any() ? string.Join(" ", values) : null;
	}

	public Stage Stage {
		get { return UnityEngine.Object.FindObjectOfType<Stage>(); }
	}

	public BlockManager Board {
		get { return Stage.blockManagerGame; }
	}

	public static AudioSource SE(SfxSeType type) {
		return SfxManager.Instance.SEsources[(int)type];
	}

	public static AudioSource BGM(SfxBgmType type) {
		return SfxManager.Instance.BGMsources[(int)type];
	}

	/// <summary>
	/// Starts the selected map and waits for the intro to end and the clock to run.
	/// </summary>
	public void Play(string difficulty = "Normal") {
		Do("press " + difficulty, "wait 5");
	}

	public void Tap(Block block) {
		Do("tile " + block.h + " " + block.v);
	}

	public void Clear() {
		for(int i = 0; i < 100 && 0 < Board.GetNumActiveBlocks(); i++) Do("cheat");
	}

	public Block[] Tiles {
		get { return Board.GetActiveBlocks().ToArray(); }
	}
}
