using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game from empty PlayerPrefs in the example's scene and plays it through
// the example's console, as a player would.
public abstract class GameTest
{
	protected static readonly string Desktop = Path.Combine(Path.GetTempPath(), "GameTestHome", "Desktop");
	protected readonly StringWriter Printed = new StringWriter();
	protected GameObject Root;
	protected GameConsole Game;

	// Screenshots go to the Desktop folder of a home of the tests' own.
	static GameTest ()
	{
		Directory.CreateDirectory(Desktop);
		Environment.SetEnvironmentVariable("HOME", Path.GetDirectoryName(Desktop));
	}

	protected GameTest ()
	{
		PlayerPrefs.DeleteAll();
		EngineHost.Output = Printed;
		Start();
	}

	// A new run of the program, with its scene built by the example, after its first second.
	protected void Start (Action<DarumaFace[]> theFaceSetUp = null)
	{
		EngineHost.Reset();
		Root = Scene.Build();
		theFaceSetUp?.Invoke(Root.GetComponent<DarumaFaceManager>().itsDarumaFaces);
		Game = new GameConsole(Scene.Open(Root));
		Play("wait 1");
	}

	protected void Play (params string[] theCommands)
	{
		foreach (string aCommand in theCommands) Game.Execute(aCommand);
	}

	protected static GuiItem Drawn (string theText) => EngineHost.Items.FirstOrDefault(anItem => anItem.Text == theText);

	protected static string Counter () => EngineHost.Items.First(anItem => anItem.Style?.name == "itsHistoryCounterStyle").Text;

	protected int FacingUp () => Game.Board().First(aCell => aCell.Facing == 0).Cell;

	protected int Facing (int theCell) => Game.Board().Single(aCell => aCell.Cell == theCell).Facing;

	protected GameCellAction[] Cells () => Root.transform.Find("HexBase").GetComponentsInChildren<GameCellAction>(true);

	// Types "." and the digits of a code, on the main keys or on the keypad.
	protected void TypeCode (string theDigits, bool theKeypad)
	{
		foreach (char aKey in "." + theDigits) Play(theKeypad ? "key [" + aKey + "]" : "key " + aKey);
	}

	// Taps each doll and lets it finish turning.
	protected void Tap (IEnumerable<int> theCells)
	{
		foreach (int aCell in theCells) Play("tap " + aCell, "wait 0.5");
	}

	// Moves that leave no doll facing up, the board cleared or not, found with the game's own
	// CellOut and each taken back with CellIn, so that the board is left as it was.
	protected List<int> MovesTo (bool theCleared)
	{
		List<int> aMoves = new List<int>();
		return Search(Cells(), aMoves, theCleared) ? aMoves : null;
	}

	private static bool Search (GameCellAction[] theCells, List<int> theMoves, bool theCleared)
	{
		int[] anUp = Enumerable.Range(0, theCells.Length).Where(aCell => theCells[aCell].RefDirection() == 0).ToArray();
		if (anUp.Length == 0) return theCleared == theCells.All(aCell => aCell.RefDirection() < 0);
		foreach (int aCell in anUp)
		{
			theCells[aCell].CellOut();
			theMoves.Add(aCell);
			bool aFound = Search(theCells, theMoves, theCleared);
			theCells[aCell].CellIn();
			if (aFound) return true;
			theMoves.RemoveAt(theMoves.Count - 1);
		}
		return false;
	}
}
