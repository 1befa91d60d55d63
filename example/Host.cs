using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The host's part: starts the scene, runs frames and carries out typed commands, one a line.
/// </summary>
public static class Host {
	public static void Run(TextReader input, TextWriter output) {
		PlayerPrefs.UseFile("playerprefs.txt");
		Start();
		string line;
		while((line = input.ReadLine()) != null) {
			Execute(line, output);
		}
	}

	/// <summary>
	/// Builds the scene and runs its first frame.
	/// </summary>
	public static void Start() {
		GameScene.Build();
		Engine.Step();
	}

	public static void Execute(string line, TextWriter output) {
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if(words.Length == 0) return;
		Stage stage = UnityEngine.Object.FindObjectOfType<Stage>();
		switch(words[0]) {
			case "wait":
				Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
				return;
			case "show":
				Show(stage, output);
				return;
			case "press":
				Press(words[1], output);
				break;
			case "tile":
				Tile(stage, int.Parse(words[1]), int.Parse(words[2]), output);
				break;
			case "back":
				Input.PressKey(KeyCode.Escape);
				break;
			case "suspend":
				foreach(GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>()) go.SendMessage("OnApplicationPause");
				break;
			case "cheat":
				if(stage != null) stage.CheatPairBlocks();
				break;
			case "bonus":
				if(stage != null) stage.AddBonusTime(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			default:
				output.WriteLine("unknown command: " + line);
				return;
		}
		Engine.Step();
	}

	/// <summary>
	/// Taps an active button or list item by its object's name, if its button is enabled: the object
	/// gets OnClick, then what the scene wires to the button runs.
	/// </summary>
	static void Press(string name, TextWriter output) {
		UIButton button = UnityEngine.Object.FindObjectsOfType<UIButton>().FirstOrDefault(b => b.name == name);
		if(button == null) {
			output.WriteLine("no active button " + name);
		}
		else if(!button.isEnabled) {
			output.WriteLine(name + " is disabled");
		}
		else {
			button.gameObject.SendMessage("OnClick");
			EventDelegate.Execute(button.onClick);
		}
	}

	/// <summary>
	/// Presses the mouse for one frame on the screen point of the tile's centre.
	/// </summary>
	static void Tile(Stage stage, int h, int v, TextWriter output) {
		if(stage == null || h < 0 || v < 0 || stage.blockManagerGame.MapHCount <= h || stage.blockManagerGame.MapVCount <= v) {
			output.WriteLine("no tile " + h + " " + v);
			return;
		}
		Block block = stage.blockManagerGame.GetBlock(h, v);
		Input.PressMouse(Camera.main.WorldToScreenPoint(block.transform.position + block.rootObj.transform.localPosition));
	}

	public static void Show(Stage stage, TextWriter output) {
		if(stage != null && stage.blockManagerGame.bLoaded) {
			BlockManager board = stage.blockManagerGame;
			for(int v = 0; v < board.MapVCount; v++) {
				output.WriteLine(string.Join(" ", Enumerable.Range(0, board.MapHCount).Select(h => Cell(board.GetBlock(h, v)).PadLeft(4))));
			}
		}
		foreach(GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>()) {
			string path = Path(go);
			foreach(Component c in go.GetComponents<Component>()) {
				if(c is UILabel) output.WriteLine(path + " \"" + ((UILabel)c).text + "\"");
				if(c is UISprite) output.WriteLine(path + " [" + ((UISprite)c).spriteName + "] " + (((UISprite)c).enabled ? "on" : "off"));
				if(c is UIButton) output.WriteLine(path + " (" + (((UIButton)c).isEnabled ? "enabled" : "disabled") + ")");
			}
		}
	}

	static string Cell(Block block) {
		if(block.IsEmpty) return ".";
		if(block.IsFixed) return "#";
		return block.Index + (block.Selected ? "*" : "") + (block.Hint ? "?" : "");
	}

	static string Path(GameObject go) {
		Transform parent = go.transform.parent;
		return parent == null ? go.name : Path(parent.gameObject) + "/" + go.name;
	}
}
