/*
 * Checks the branches behind each game rule with the same GameTest console: a turned doll ignored,
 * a dead end, codes that unlock nothing or a face, date faces offered only on listed days, and a
 * saved face falling back. BoardTests builds objects on EngineHost directly, without the game's
 * scene, to check the hex table, the shuffle order and the GUI matrix on their own.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules and branches that the jobs rest on, where a job's own test leaves them out.
public class RuleTests : GameTest
{
	[Fact]
	public void ADollThatDoesNotFaceUpIgnoresTheClick ()
	{
		// Tapping a doll not facing up gives no fragments and leaves all 61 dolls live and the
		// counter at 61.
		int aCell = Game.Board().First(aSquare => aSquare.Facing != 0).Cell;
		Play("tap " + aCell, "wait 0.5");
		Assert.DoesNotContain("fragments", Printed.ToString());
		Assert.Equal(61, Game.Board().Count(aSquare => aSquare.TakesClicks));
		Assert.Equal("61", Counter());
	}

	[Fact]
	public void NoDollFacingUpWithDollsLeftIsADeadEnd ()
	{
		// On the 19-cell board MovesTo(false) ends with dolls left and none facing up, which
		// brings the dead-end message and sound instead of the clear.
		Play("click 686 34", "wait 1");
		Tap(MovesTo(false));
		Play("wait 0.3");
		Assert.NotNull(Drawn("手詰まり"));
		Assert.NotNull(Drawn("手詰まりです。"));
		Assert.Contains("sound itsDeadendSoundClip", Printed.ToString());
		Assert.DoesNotContain("itsClearSoundClip", Printed.ToString());
	}

	[Fact]
	public void ALeadingZeroOrAWrongCodeUnlocksNothing ()
	{
		// Face 5 gets a six-digit key, so a leading zero on the keypad and a wrong seventh digit
		// are both tried.
		Start(theFaces => theFaces[5].itsAccessKey = new[] { 314159 });
		Play("hover 706 120", "wait 0.1", "click 744 112", "wait 1.2");
		TypeCode("0314159", true);
		TypeCode("3141593", false);
		Assert.DoesNotContain("itsBellSoundClip", Printed.ToString());
		// Two steps back from 暗号 still wrap to 時計, so no new face was offered.
		Play("click 668 112", "click 668 112", "wait 0.1");
		Assert.NotNull(Drawn("時計"));
	}

	[Fact]
	public void ACodeAboveTheMarkUnlocksTheFaceOfItsLastFourDigits ()
	{
		Play("hover 706 120", "wait 0.1", "click 744 112", "wait 1.2");
		// The code 9992718 unlocks 隠し, which two steps back from 暗号 reach as the last face on
		// offer.
		TypeCode("9992718", true);
		Assert.Contains("sound itsBellSoundClip", Printed.ToString());
		Play("click 668 112", "click 668 112", "wait 0.1");
		Assert.NotNull(Drawn("隠し"));
		// Quitting before the choice is applied applies it at close, and it stays.
		Play("click 54 566", "wait 1");
		Start();
		Assert.NotNull(Drawn("隠し"));
	}

	[Fact]
	public void ADateFaceIsOfferedOnlyOnTheDaysItsKeysList ()
	{
		// Today as month times 100 plus day, so 25 December gives 1225.
		int aToday = DateTime.Now.Month * 100 + DateTime.Now.Day;
		// Face 4's key is set to a day that is not today, so one step back from Standard lands on
		// 時計.
		Start(theFaces => theFaces[4].itsAccessKey = new[] { aToday == 1225 ? 1224 : 1225 });
		Play("hover 706 120", "wait 0.1", "click 668 112", "wait 0.1");
		Assert.NotNull(Drawn("時計"));
		// With today among its keys, the same step lands on 正月.
		Start(theFaces => theFaces[4].itsAccessKey = new[] { 101, aToday });
		Play("hover 706 120", "wait 0.1", "click 668 112", "wait 0.1");
		Assert.NotNull(Drawn("正月"));
	}

	[Fact]
	public void ASavedFaceThatIsNoLongerAvailableFallsBackToTheFirst ()
	{
		// Index 5 belongs to a face still locked, so a new run falls back to Standard.
		PlayerPrefs.SetInt("DarumaFaceIndex", 5);
		Start();
		Assert.Equal("Standard.main", Root.GetComponent<Renderer>().material.name);
		Assert.NotNull(Drawn("標準"));
	}
}

// The board, the shuffle and the window mapping, through the game's own code on the stand-in.
public class BoardTests
{
	[Fact]
	public void TableOfSizeFiveHasSixtyOneCellsInFiveLayersLinkedBothWays ()
	{
		GameObject aCell = new GameObject("Cell");
		aCell.AddComponent<HexCoordinateCell>();
		HexCoordinateBase aBase = new GameObject("HexBase").AddComponent<HexCoordinateBase>();
		aBase.itsCell = aCell;
		// Size 5 with step 1.1547 builds 1 + 6 + 12 + 18 + 24 = 61 cells.
		HexCoordinateCell[] aCells = aBase.MakeTable(5, 1.1547f).Select(aCellObject => aCellObject.GetComponent<HexCoordinateCell>()).ToArray();
		Assert.Equal(new[] { 1, 6, 12, 18, 24 }, aCells.GroupBy(aHex => aHex.RefLayer()).OrderBy(aLayer => aLayer.Key).Select(aLayer => aLayer.Count()));
		foreach (HexCoordinateCell aHex in aCells)
		{
			for (int aDirection = 0; aDirection < 6; aDirection++)
			{
				HexCoordinateCell aNext = aHex.RefNextCell(aDirection);
				if (!aNext) continue;
				// Each link is matched by the opposite one, direction d against (d + 3) mod 6, and
				// neighbours lie one step apart.
				Assert.Same(aHex, aNext.RefNextCell((aDirection + 3) % 6));
				Vector3 aStep = aNext.transform.position - aHex.transform.position;
				Assert.Equal(1.1547f, MathF.Sqrt(aStep.x * aStep.x + aStep.y * aStep.y), 3);
			}
		}
		Assert.Equal(6, Enumerable.Range(0, 6).Count(aDirection => aCells.Single(aHex => aHex.RefLayer() == 0).RefNextCell(aDirection)));
		// Size 1 gives no table.
		Assert.Null(aBase.MakeTable(1, 1.1547f));
	}

	[Fact]
	public void GeneratedOrderIsAPermutation ()
	{
		Assert.Equal(Enumerable.Range(0, 61), RandomOrderGenerator.GenerateTable(61).OrderBy(anIndex => anIndex));
	}

	[Fact]
	public void GuiMatrixFitsTheCanvasIntoTheWindowCentred ()
	{
		// Reset gives the 800 by 600 window, where the matrix leaves canvas points as they are.
		EngineHost.Reset();
		Assert.Equal(new Vector3(800, 600, 0), ScreenManager.GetGuiMatrix(Vector2.zero, 1, 0).MultiplyPoint3x4(new Vector3(800, 600, 0)));
		// A 400-wide window halves the canvas to 400 by 300 and centres it, 150 down.
		EngineHost.Resize(400, 600);
		Matrix4x4 aMatrix = ScreenManager.GetGuiMatrix(Vector2.zero, 1, 0);
		Assert.Equal(new Vector3(0, 150, 0), aMatrix.MultiplyPoint3x4(Vector3.zero));
		Assert.Equal(new Vector3(400, 450, 0), aMatrix.MultiplyPoint3x4(new Vector3(800, 600, 0)));
		// (10, 0) turned 90° is (0, 10), doubled (0, 20), placed at the centre pivot (400, 320),
		// then halved and shifted to (200, 310).
		Vector3 aTurned = ScreenManager.GetGuiMatrix(new Vector2(0.5f, 0.5f), 2, 90).MultiplyPoint3x4(new Vector3(10, 0, 0));
		Assert.Equal(200, aTurned.x, 3);
		Assert.Equal(310, aTurned.y, 3);
		// BoardTests does not run GameTest's start, so the window is reset here for whatever runs
		// next.
		EngineHost.Reset();
	}
}
