using System;

/// <summary>
/// Starts the game as the engine would, then reads typed commands from standard input.
/// </summary>
public static class Program {
	public static void Main() {
		Host.Run(Console.In, Console.Out);
	}
}
