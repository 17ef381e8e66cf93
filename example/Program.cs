// Starts the game at the cover and plays it from standard input: each line "N [Key ...]" holds
// those keys (KeyCode names) for N frames, then prints the state. It ends at the end of input or on Escape.
using System;
using System.Linq;
using UnityEngine;

public static class Program {
	public static void Main(){
		Game.Start();
		Console.WriteLine(Game.State());
		string line;
		while(!Engine.quit && (line = Console.ReadLine()) != null){
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if(words.Length == 0)
				continue;
			Game.Run(int.Parse(words[0]), words.Skip(1).Select(Enum.Parse<KeyCode>).ToArray());
			Console.WriteLine(Game.State());
		}
	}
}
