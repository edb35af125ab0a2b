// Starts the game in the engine stand-in and plays it from the commands on standard input, until
// the input ends or the game quits.
using System;
using System.IO;

public static class Program
{
	public static void Main ()
	{
		// The game saves its screenshots in the Desktop folder, which a machine without a desktop
		// lacks.
		Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Desktop"));
		GameConsole aConsole = new GameConsole(Scene.Open(Scene.Build()));
		string aLine;
		while ((aLine = Console.ReadLine()) != null && aConsole.Execute(aLine)) { }
	}
}
