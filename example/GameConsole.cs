// The example's console: reads commands, one a line, and runs the game between them, 60 frames a
// second of game time. The commands are listed in the README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public sealed class GameConsole
{
	private readonly GameObject itsRoot;

	public GameConsole (GameObject theRoot)
	{
		itsRoot = theRoot;
	}

	// Runs one command; false once the game has quit.
	public bool Execute (string theLine)
	{
		string[] aWords = theLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		EngineHost.Output.WriteLine("> " + theLine);
		switch (aWords.FirstOrDefault())
		{
		case null:
			break;
		case "wait":
			Run(Frames(aWords[1]), false);
			break;
		case "hover":
			Point(aWords);
			Run(1, false);
			break;
		case "click":
			Point(aWords);
			EngineHost.Clicked = true;
			Run(1, false);
			break;
		case "hold":
			Point(aWords);
			Run(Frames(aWords[3]), true);
			break;
		case "tap":
			EngineHost.MouseDownTarget = Doll(int.Parse(aWords[1]))?.gameObject;
			Run(1, false);
			break;
		case "key":
			EngineHost.Keys.Add(aWords[1]);
			Run(1, false);
			break;
		case "button":
			EngineHost.Buttons.UnionWith(aWords.Skip(1));
			Run(1, false);
			break;
		case "size":
			EngineHost.Resize(int.Parse(aWords[1]), int.Parse(aWords[2]));
			Run(1, false);
			break;
		case "capture":
			ScreenCapture.Capture(int.Parse(aWords[1]));
			break;
		case "show":
			Show();
			break;
		case "look":
			Look(int.Parse(aWords[1]));
			break;
		default:
			EngineHost.Output.WriteLine("unknown command: " + aWords[0]);
			break;
		}
		if (EngineHost.HasQuit) EngineHost.Output.WriteLine("the game has quit");
		return !EngineHost.HasQuit;
	}

	private static int Frames (string theSeconds) => (int)Math.Round(double.Parse(theSeconds, CultureInfo.InvariantCulture) * 60);

	private static void Point (string[] theWords)
	{
		EngineHost.Pointer = new Vector2(float.Parse(theWords[1], CultureInfo.InvariantCulture), float.Parse(theWords[2], CultureInfo.InvariantCulture));
	}

	private static void Run (int theFrames, bool theHeld)
	{
		for (int i = 0; i < theFrames && !EngineHost.HasQuit; i++)
		{
			EngineHost.Held = theHeld;
			EngineHost.Frame();
		}
	}

	// The doll of board cell N, the newest where a face change has just made another.
	public DarumaAction Doll (int theCell)
	{
		Transform aHexBase = itsRoot.transform.Find("HexBase");
		return theCell < aHexBase.childCount ? aHexBase.GetChild(theCell).GetComponentsInChildren<DarumaAction>(true).LastOrDefault() : null;
	}

	// Each cell whose doll stands in front of the background and is shown: its number, its facing
	// 0-5 read from its rotation, and whether it takes clicks.
	public List<(int Cell, int Facing, bool TakesClicks)> Board ()
	{
		List<(int, int, bool)> aBoard = new List<(int, int, bool)>();
		for (int aCell = 0; aCell < itsRoot.transform.Find("HexBase").childCount; aCell++)
		{
			DarumaAction aDoll = Doll(aCell);
			if (aDoll && aDoll.transform.position.z < itsRoot.transform.position.z && aDoll.GetComponentsInChildren<Renderer>(true).Any(aRenderer => aRenderer.enabled))
				aBoard.Add((aCell, (int)Math.Round((360 - aDoll.transform.localEulerAngles.z) / 60) % 6, aDoll.GetComponent<Collider>().enabled));
		}
		return aBoard;
	}

	private void Show ()
	{
		foreach (GuiItem anItem in EngineHost.Items) EngineHost.Output.WriteLine(anItem);
		EngineHost.Output.WriteLine("camera size " + Camera.main.orthographicSize.ToString("0.00"));
		EngineHost.Output.WriteLine("background " + itsRoot.transform.Find("BackgroundSubPlane").GetComponent<Renderer>().material?.name + " " + itsRoot.GetComponent<Renderer>().material?.name);
		foreach ((int aCell, int aFacing, bool aTakesClicks) in Board()) EngineHost.Output.WriteLine("cell " + aCell + " faces " + aFacing + (aTakesClicks ? " takes clicks" : ""));
	}

	private void Look (int theCell)
	{
		foreach (Renderer aRenderer in Doll(theCell)?.GetComponentsInChildren<Renderer>(true) ?? new Renderer[0])
		{
			EngineHost.Output.WriteLine(aRenderer.gameObject.name + (aRenderer.enabled ? " shown " : " hidden ") + aRenderer.material?.name + " rotation " + aRenderer.transform.localEulerAngles);
		}
	}
}
