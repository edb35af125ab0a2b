/*
 * Plays the game through GameConsole commands (tap, click and hover at window points, hold for
 * seconds, wait, button, key, size, capture) and checks the outcome through the GUI items
 * EngineHost records, the lines it prints, PlayerPrefs and the console's board. Each test begins
 * in the state the GameTest constructor leaves: empty PlayerPrefs, the saved level's 61-cell board
 * and one second already played. Clicks at y 34 pick a level, clicks at y 566 hit the bottom bar,
 * and 668 or 744 at y 112 step the face selector back or forward, wrapping among the faces on
 * offer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One test a job of shared/JOBS.md, played through the example's console.
public class JobTests : GameTest
{
	[Fact]
	public void StartShowsTheSavedLevelShuffledWithLiveButtonsAndOpenPanels ()
	{
		// Every one of the 61 dolls takes clicks after the first second, and at least one is
		// turned away, so the board was shuffled.
		Assert.Equal(61, Game.Board().Count(aCell => aCell.TakesClicks));
		Assert.Contains(Game.Board(), aCell => aCell.Facing != 0);
		Assert.Equal("61", Counter());
		Assert.NotNull(Drawn("/ 61"));
		Assert.NotNull(Drawn("itsStart2BtnStyle"));
		// The two hovers open the volume and face panels; the short wait lets them slide in and be
		// drawn.
		Play("hover 94 488", "hover 706 120", "wait 0.1");
		Assert.NotNull(Drawn("＜音量＞"));
		Assert.Contains(EngineHost.Items, anItem => anItem.Text == "itsUpBtnStyle" && anItem.Rect.x == 736);
	}

	[Fact]
	public void TappingADollFacingUpRemovesItAndTurnsItsNeighbours ()
	{
		GameCellAction[] aCells = Cells();
		// Chooses a doll facing up with all six neighbours, so each direction's turn can be
		// checked below.
		int aCell = Game.Board().First(aSquare => aSquare.Facing == 0 && Enumerable.Range(0, 6).All(aDirection => aCells[aSquare.Cell].RefNeighbor(aDirection))).Cell;
		Dictionary<int, int> aBefore = Game.Board().ToDictionary(aSquare => aSquare.Cell, aSquare => aSquare.Facing);
		// Each neighbour is mapped back to its index in Cells(), the numbering that tap, Board and
		// Doll use.
		int[] aNeighbours = Enumerable.Range(0, 6).Select(aDirection => Array.IndexOf(aCells, aCells[aCell].RefNeighbor(aDirection))).ToArray();
		// At 0.1 s the removal is under way: sound and 80 fragments are out, every click is
		// blocked, and some neighbour stands more than a degree off a 60° step.
		Play("tap " + aCell, "wait 0.1");
		Assert.Contains("sound DarumaEffect", Printed.ToString());
		Assert.Contains("fragments 80 at " + aCells[aCell].transform.position + " RGBA(1.00, 0.30, 0.20, 1.00)", Printed.ToString());
		Assert.DoesNotContain(Game.Board(), aSquare => aSquare.TakesClicks);
		Assert.Contains(aNeighbours, aNeighbour => Game.Doll(aNeighbour).transform.localEulerAngles.z % 60 > 1);
		// Another 0.5 s lets the turn finish and the doll leave the board.
		Play("wait 0.5");
		Assert.DoesNotContain(Game.Board(), aSquare => aSquare.Cell == aCell);
		for (int aDirection = 0; aDirection < 6; aDirection++)
		{
			// Directions 0 to 2 turn a neighbour one step on and 3 to 5 one step back, as adding 5
			// modulo 6 subtracts one: facing 5 in direction 1 gives 0, facing 0 in direction 4
			// gives 5.
			Assert.Equal((aBefore[aNeighbours[aDirection]] + (aDirection < 3 ? 1 : 5)) % 6, Facing(aNeighbours[aDirection]));
		}
		Assert.Equal("60", Counter());
		Assert.All(Game.Board(), aSquare => Assert.True(aSquare.TakesClicks));
	}

	[Fact]
	public void ClearingTheBoardShowsTheClearResult ()
	{
		// The button at x 646 deals the 7-cell board; the wait lets its shuffle finish before
		// MovesTo reads the dolls.
		Play("click 646 34", "wait 1");
		Tap(MovesTo(true));
		Play("wait 0.3");
		Assert.NotNull(Drawn("完成"));
		Assert.NotNull(Drawn("全部取れました。"));
		Assert.Contains("sound itsClearSoundClip", Printed.ToString());
		// After two more seconds the message is gone and the counter, still drawn, reads 0.
		Play("wait 2");
		Assert.Null(Drawn("全部取れました。"));
		Assert.Equal("0", Counter());
	}

	[Fact]
	public void HistoryButtonsStepThroughTheMovesWhereThereIsHistory ()
	{
		Play("click 646 34", "wait 1");
		List<int> aMoves = MovesTo(true);
		// Two moves on the 7-cell board leave the counter at 5.
		Tap(aMoves.Take(2));
		string[] aLatest = HistoryButtons();
		// At the latest move the first two buttons are live and forward and end show their
		// inactive pictures.
		Assert.Equal(new[] { "itsTopBtnStyle", "itsBwdBtnStyle", "itsFwdBtnBkPicture", "itsEndBtnBkPicture" }, aLatest);
		// The buttons run first, back, forward, end at x 646, 686, 726, 766; going to the first
		// move restores 7 and flips which pair is live.
		Play("click 646 566", "wait 0.5");
		Assert.Equal("7", Counter());
		Assert.Equal(new[] { "itsTopBtnBkPicture", "itsBwdBtnBkPicture", "itsFwdBtnStyle", "itsEndBtnStyle" }, HistoryButtons());
		Play("click 766 566", "wait 0.5");
		Assert.Equal("5", Counter());
		Assert.Equal(aLatest, HistoryButtons());
		// A step back from the end brings the second doll back facing up and counts 6, with all
		// four buttons live.
		Play("click 686 566", "wait 0.3");
		Assert.Equal("6", Counter());
		Assert.Equal(0, Facing(aMoves[1]));
		Assert.Equal(new[] { "itsTopBtnStyle", "itsBwdBtnStyle", "itsFwdBtnStyle", "itsEndBtnStyle" }, HistoryButtons());
		Play("click 726 566", "wait 0.3");
		Assert.Equal("5", Counter());
		Assert.DoesNotContain(Game.Board(), aCell => aCell.Cell == aMoves[1]);
	}

	/// <summary>
	/// The history buttons are the items drawn at y 550 from x 630 on, in drawing order.
	/// </summary>
	private static string[] HistoryButtons () => EngineHost.Items.Where(anItem => anItem.Rect.y == 550 && anItem.Rect.x >= 630).Select(anItem => anItem.Text).ToArray();

	[Fact]
	public void LevelButtonsShuffleANewBoardAndSaveTheLevel ()
	{
		// Each level button by its x and the board it deals; 686, the 19-cell level, comes last so
		// its level is the one left saved.
		foreach ((int aButtonX, int aCells) in new[] { (646, 7), (726, 37), (766, 61), (686, 19) })
		{
			Play("click " + aButtonX + " 34", "wait 1");
			Assert.Equal(aCells, Game.Board().Count);
			Assert.NotNull(Drawn("/ " + aCells));
		}
		Assert.Equal(3, PlayerPrefs.GetInt("GameLevel", 0));
		Assert.Equal(662, Drawn("itsStartGuidePicture").Rect.x);
		// One tap then StartGame restarts the same level, bringing the counter back to the full
		// 19.
		Tap(new[] { FacingUp() });
		Play("button StartGame", "wait 1");
		Assert.Equal("19", Counter());
		// A new run reads the saved level and deals 19 cells again.
		Start();
		Assert.Equal(19, Game.Board().Count);
	}

	[Fact]
	public void LoopModeStartsANewGameAfterAClear ()
	{
		// SwitchLoop saves the loop flag before the 7-cell level is dealt.
		Play("button SwitchLoop", "click 646 34", "wait 1");
		Assert.Equal(1, PlayerPrefs.GetInt("GameLoop", 0));
		Assert.NotNull(Drawn("itsLoopGuidePicture"));
		Tap(MovesTo(true));
		// Four seconds cover the clear and a fresh 7-cell deal, with no clear message left on
		// screen.
		Play("wait 4");
		Assert.Equal(7, Game.Board().Count(aCell => aCell.TakesClicks));
		Assert.Equal("7", Counter());
		Assert.Null(Drawn("完成"));
	}

	[Fact]
	public void ZoomSwitchMovesTheCameraToItsTargetSize ()
	{
		Assert.Equal(5.25f, Camera.main.orthographicSize);
		// Straight after the switch the camera is only on its way, at 5.45; a second switch and
		// half a second later it rests at 6.
		Play("button SwitchZoom");
		Assert.Equal(5.45f, Camera.main.orthographicSize, 3);
		Play("wait 0.1", "button SwitchZoom Void", "wait 0.5");
		Assert.Equal(6, Camera.main.orthographicSize);
		// On the 7-cell board the same switch settles the camera at 3.
		Play("click 646 34", "wait 1", "button SwitchZoom", "wait 1");
		Assert.Equal(3, Camera.main.orthographicSize);
	}

	[Fact]
	public void HelpShowsItsPagesAndHidesTheOtherPanels ()
	{
		// The pages are read from the component so the drawn text can be matched exactly.
		string[] aPages = Root.GetComponent<HelpDisplayManager>().itsHelpTexts.Select(aText => aText.text).ToArray();
		// The help button at x 134 opens the pages; hovering the volume area then draws nothing,
		// as the start button, volume and face panels are hidden.
		Play("click 134 566", "wait 0.5", "hover 94 488", "wait 0.1");
		Assert.NotNull(Drawn(aPages[0]));
		Assert.NotNull(Drawn("1 / 3"));
		Assert.Null(Drawn("itsStart2BtnStyle"));
		Assert.Null(Drawn("＜音量＞"));
		Assert.Null(Drawn("標準"));
		// At x 420, next page: 0.2 s in, both pages are drawn as they slide, and after 0.5 s the
		// label reads 2 / 3.
		Play("click 420 566", "wait 0.2");
		Assert.NotNull(Drawn(aPages[0]));
		Assert.NotNull(Drawn(aPages[1]));
		Play("wait 0.5");
		Assert.NotNull(Drawn("2 / 3"));
		// At x 380 back to page one, then at x 460 to the last page; x 340 returns to the first.
		Play("click 380 566", "wait 0.7", "click 460 566", "wait 0.5");
		Assert.NotNull(Drawn(aPages[2]));
		Assert.NotNull(Drawn("3 / 3"));
		Play("click 340 566", "wait 0.5");
		Assert.NotNull(Drawn("1 / 3"));
		Play("click 134 566", "wait 0.5");
		Assert.Null(Drawn("1 / 3"));
		Assert.NotNull(Drawn("itsStart2BtnStyle"));
	}

	[Fact]
	public void QuitSavesThePendingVolumeAppliesThePendingFaceAndEnds ()
	{
		// Lowers the volume for 0.5 s, steps the face forward and quits at x 54 before either
		// change would be saved or applied on its own.
		Play("hover 706 120", "hover 94 488", "hold 56 488 0.5", "click 744 112", "click 54 566", "wait 1");
		Assert.Equal(750, PlayerPrefs.GetInt("AudioVolume", 0));
		Assert.Equal(1, PlayerPrefs.GetInt("DarumaFaceIndex", 0));
		Assert.Contains("sound itsBeepSoundClip", Printed.ToString());
		Assert.Empty(Game.Board());
		Assert.True(EngineHost.HasQuit);
	}

	[Fact]
	public void VolumeControlMovesSavesAndRestoresTheLevel ()
	{
		AudioSource aSample = Root.transform.Find("VolumeEffect").GetComponent<AudioSource>();
		Play("hover 94 488", "wait 0.1");
		Assert.NotNull(Drawn("＜音量＞"));
		// Holding x 132 for a second raises the level to 0.9, which the listener gets on a curve:
		// (101^0.9 − 1) / 100 ≈ 0.627.
		Play("hold 132 488 1");
		Assert.Equal((MathF.Pow(101, 0.9f) - 1) / 100, AudioListener.volume, 3);
		Assert.Contains("sound VolumeSample", Printed.ToString());
		Assert.True(aSample.isPlaying);
		Assert.Equal(1, aSample.volume);
		Assert.Equal(128 * 0.36f, Drawn("itsVolumeLevelPicture").Rect.width, 1);
		// A second without holding stores the level as 900 and stops the sample.
		Play("wait 1");
		Assert.Equal(900, PlayerPrefs.GetInt("AudioVolume", 0));
		Assert.False(aSample.isPlaying);
		// 9.5 s on the lower button takes the level to nothing and mutes; moving away closes the
		// panel, and a new run keeps the mute.
		Play("hold 56 488 9.5", "hover 400 300", "wait 1.5");
		Assert.NotNull(Drawn("itsVolumeMutePicture"));
		Assert.Null(Drawn("＜音量＞"));
		Start();
		Assert.Equal(0, AudioListener.volume);
		Assert.NotNull(Drawn("itsVolumeMutePicture"));
	}

	[Fact]
	public void FaceSelectorAppliesTheChosenFaceAndKeepsIt ()
	{
		int aCell = FacingUp();
		DarumaAction aDoll = Game.Doll(aCell);
		// The forward step shows the new name at once, with both icons while they slide.
		Play("hover 706 120", "wait 0.1", "click 744 112", "wait 0.05");
		Assert.NotNull(Drawn("暗号"));
		Assert.NotNull(Drawn("Standard.itsIcon"));
		Assert.NotNull(Drawn("Code.itsIcon"));
		// After 1.2 s the face is applied: beep, its comment in light yellow, and each doll
		// replaced by a new one keeping its facing.
		Play("wait 1.2");
		Assert.Contains("sound itsBeepSoundClip", Printed.ToString());
		Assert.Equal(new Color(1, 1, 0.6f, 1), Drawn(Root.GetComponent<DarumaFaceManager>().itsDarumaFaces[1].itsComment).Style.normal.textColor);
		Assert.NotSame(aDoll, Game.Doll(aCell));
		Assert.Equal(0, Facing(aCell));
		Assert.Equal("Standard.main", Root.GetComponent<Renderer>().material.name);
		Play("wait 7");
		Assert.Null(Drawn(Root.GetComponent<DarumaFaceManager>().itsDarumaFaces[1].itsComment));
		// The next face, Lantern, swaps both backgrounds and makes its dolls from the Daruma58
		// prefab, with its own fragment colour.
		Play("click 744 112", "wait 1.2");
		Assert.Equal("Lantern.sub", Root.transform.Find("BackgroundSubPlane").GetComponent<Renderer>().material.name);
		Assert.Equal("Lantern.main", Root.GetComponent<Renderer>().material.name);
		Assert.Equal("Daruma58(Clone)", Game.Doll(aCell).gameObject.name);
		Play("tap " + aCell);
		Assert.Contains("RGBA(1.00, 0.80, 0.30, 1.00)", Printed.ToString());
		// Three steps back from Lantern wrap round to 時計, and a new run keeps it.
		Play("wait 0.5", "click 668 112", "click 668 112", "click 668 112", "wait 1.2");
		Assert.NotNull(Drawn("時計"));
		Start();
		Assert.Equal("Clock.main", Root.GetComponent<Renderer>().material.name);
		Assert.NotNull(Drawn("時計"));
	}

	[Fact]
	public void SevenDigitKeyUnlocksASecretFaceThatStaysOnceApplied ()
	{
		Play("hover 706 120", "wait 0.1", "click 744 112", "wait 1.2");
		// The seven digits typed on the main keys ring the bell and unlock the secret face.
		TypeCode("3141592", false);
		Assert.Contains("sound itsBellSoundClip", Printed.ToString());
		// Three steps on from 暗号 now reach 秘密, so the unlocked face joins those on offer and stays
		// after a new run.
		Play("click 744 112", "click 744 112", "click 744 112", "wait 0.1");
		Assert.NotNull(Drawn("秘密"));
		Play("wait 1.2");
		Assert.Equal("Secret.main", Root.GetComponent<Renderer>().material.name);
		Start();
		Assert.Equal("Secret.main", Root.GetComponent<Renderer>().material.name);
	}

	[Fact]
	public void LanternLightsOnTheBoardAndClockShowsTheTime ()
	{
		Play("hover 706 120", "wait 0.1", "click 744 112", "click 744 112", "wait 1.2");
		int aCell = FacingUp();
		// The lantern's light child is off as the face arrives, on a second later and off again
		// once its doll is tapped.
		Renderer aLight = Game.Doll(aCell).transform.Find("Daruma58C").GetComponent<Renderer>();
		Assert.Equal("Lantern.off", aLight.material.name);
		Play("wait 1");
		Assert.Equal("Lantern.on", aLight.material.name);
		Play("tap " + aCell, "wait 0.2");
		Assert.Equal("Lantern.off", aLight.material.name);
		Play("wait 0.5", "click 744 112", "wait 1.2");
		DateTime aNow = DateTime.Now;
		Transform aClock = Game.Doll(FacingUp()).transform;
		// The hour hand turns back 30° an hour and the minute hand 6° a minute: at 3:30 they stand
		// at −105° and −180°.
		AssertAngle(-30 * (aNow.Hour + aNow.Minute / 60f), aClock.Find("Daruma69B").localEulerAngles.z);
		AssertAngle(-6 * (aNow.Minute + aNow.Second / 60f), aClock.Find("Daruma69C").localEulerAngles.z);
	}

	private static void AssertAngle (float theExpected, float theActual)
	{
		// The difference is brought into −180 to 180 before the check, so 255 against −105 gives
		// 0.
		Assert.InRange(((theActual - theExpected) % 360 + 540) % 360 - 180, -1, 1);
	}

	[Fact]
	public void EveryPanelFollowsAWindowResize ()
	{
		// A 1600-wide window centres the 800-wide canvas 400 in, so the hover and each item's x
		// carry that 400 shift.
		Play("size 1600 600", "hover 494 488", "wait 0.1");
		Assert.Equal("(395, -5, 810, 610)", Drawn("itsMainFramePicture").Rect.ToString());
		Assert.Equal(440, Drawn("Ver 1.00").Rect.x);
		Assert.Equal(418, Drawn("itsQuitBtnStyle").Rect.x);
		Assert.Equal(1074, Drawn("Standard.itsIcon").Rect.x);
		Assert.Equal(448, Drawn("＜音量＞").Rect.x);
		Play("click 534 566", "wait 0.5");
		Assert.Equal(400, Drawn("itsHelpBackPicture").Rect.x);
	}

	[Fact]
	public void CaptureSavesOneScreenshotAFrameOnTheDesktop ()
	{
		foreach (string aFile in Directory.GetFiles(Desktop)) File.Delete(aFile);
		// Three frames of capture write three files named ScreenShot and a frame number, which
		// Substring(10) reads back.
		Play("capture 3", "wait 0.1");
		int[] aFrames = Directory.GetFiles(Desktop, "ScreenShot*.png").Select(aFile => int.Parse(Path.GetFileNameWithoutExtension(aFile).Substring(10))).OrderBy(aFrame => aFrame).ToArray();
		Assert.Equal(new[] { aFrames[0], aFrames[0] + 1, aFrames[0] + 2 }, aFrames);
		byte[] aPicture = File.ReadAllBytes(Path.Combine(Desktop, "ScreenShot" + aFrames[0] + ".png"));
		// The PNG signature, then a 13-byte header chunk giving width 800 (3 × 256 + 32) and
		// height 600 (2 × 256 + 88).
		Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 3, 32, 0, 0, 2, 88 }, aPicture.Take(24));
	}
}
