/*
 * Runs a hex-board daruma puzzle through a phase state machine driven by the Start coroutine.
 * Start builds the cells with HexCoordinateBase, gives each cell this controller through SetUp,
 * places a daruma on each and shuffles, then loops. Update and the OnGUI buttons only write a
 * requested phase into itsPhase (3 new game, 4–7 history navigation, 8 help, 9 quit), and the
 * coroutine carries out the request and returns to phase 1. The public methods HistoryStep,
 * SetBusy, FaceChange, SetFragmentColor and DarumaEffect are entry points for other components.
 * HistoryStep records each move and starts ResultTestSequence, which decides whether the board is
 * cleared or stuck.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class GameMasterController : MonoBehaviour
{
	/// <summary>
	/// Prefab passed to every cell's MakeDaruma, both at startup and whenever FaceChange has been
	/// requested.
	/// </summary>
	public GameObject	itsDaruma;
	/// <summary>
	/// Used by TargetCameraSize together with itsZoomRate, unless itsCaptureMode replaces both with
	/// 6 and 0.75.
	/// </summary>
	public float		itsZoomBase;
	public float		itsZoomRate;
	public bool			itsCaptureMode;
	
	public Texture2D	itsStartGuidePicture;
	public Texture2D	itsLoopGuidePicture;

	public GUIStyle		itsHistoryCounterStyle;
	public GUIStyle		itsHistoryLimitStyle;
	public GUIStyle		itsGameResultStyle;
	public GUIStyle		itsMessageStyle;
	public GUIStyle		itsQuitBtnStyle;
	public GUIStyle		itsHelpBtnStyle;
	public GUIStyle		itsStart2BtnStyle;
	public GUIStyle		itsStart3BtnStyle;
	public GUIStyle		itsStart4BtnStyle;
	public GUIStyle		itsStart5BtnStyle;
	public GUIStyle		itsStart6BtnStyle;
	public GUIStyle		itsTopBtnStyle;
	public GUIStyle		itsBwdBtnStyle;
	public GUIStyle		itsFwdBtnStyle;
	public GUIStyle		itsEndBtnStyle;
	
	public Texture2D	itsQuitBtnBkPicture;
	public Texture2D	itsHelpBtnBkPicture;
	public Texture2D	itsStart2BtnBkPicture;
	public Texture2D	itsStart3BtnBkPicture;
	public Texture2D	itsStart4BtnBkPicture;
	public Texture2D	itsStart5BtnBkPicture;
	public Texture2D	itsStart6BtnBkPicture;
	public Texture2D	itsTopBtnBkPicture;
	public Texture2D	itsBwdBtnBkPicture;
	public Texture2D	itsFwdBtnBkPicture;
	public Texture2D	itsEndBtnBkPicture;
	public Texture2D	itsMessageMaskPicture;
	
	public AudioClip	itsClickSoundClip;
	public float		itsClickSoundLevel;
	public AudioClip	itsClearSoundClip;
	public float		itsClearSoundLevel;
	public AudioClip	itsDeadendSoundClip;
	public float		itsDeadendSoundLevel;
	
	AudioSource				itsAudioSource;
	HexCoordinateBase		itsHexBase;
	Transform				itsFragmentTransform;
	ParticleSystem			itsFragmentEmitter;
	ParticleSystem.MainModule	itsFragmentMain;
	AudioSource				itsAudioEffect;
	
	Camera	itsMainCamera;
	float	itsCurrentCameraSize;
	float	itsTargetCameraSize;
	bool	itsZoomMode;
	
	GameCellAction[]	itsGameCells;
	bool				itsFaceChangeFlag;
	/// <summary>
	/// Number of outstanding SetBusy(true) calls while in phase 2; the phase drops back to 1 when
	/// this falls below 1.
	/// </summary>
	int					itsBusyCellCount;
	/// <summary>
	/// Holds itsGameCells indices in move order; itsHistoryCurrent is the replay cursor,
	/// itsHistoryLength marks the end of recorded moves, and itsHistoryLimit is the number of cells
	/// the last shuffle filled.
	/// </summary>
	int[]				itsHistoryTable;
	int					itsHistoryLimit;
	int					itsHistoryLength;
	int					itsHistoryCurrent;
	int					itsGameLevel;
	bool				itsLoopMode;
	int					itsStartGuideLevel;
	/// <summary>
	/// Animated x position of the guide picture; it slides toward 542 + level*40 in Update.
	/// </summary>
	float				itsStartGuidePosX;
	int					itsLastGameLevel;
	
	string[]	itsResultTexts;
	int			itsResultIndex;
	
	string[]	itsMessageTexts;
	int			itsMessageIndex;
	
	/// <summary>
	/// Phases are 0 init, 1 idle, 2 busy, 3 new game, 4 rewind all, 5 back one, 6 forward one, 7
	/// forward all, 8 help, 9 quit, and 10 parked after quitting in the editor.
	/// </summary>
	int			itsPhase;

	Matrix4x4			itsGuiMatrix;

	//
	// MonoBehaviour Methods
	//
	public virtual void Awake()
	{
		itsAudioSource = GetComponent<AudioSource>();

		itsZoomMode = true;
		itsFaceChangeFlag = false;
		itsBusyCellCount = 0;
		
		itsGameLevel = PlayerPrefs.GetInt("GameLevel", 5);
		itsLoopMode = (PlayerPrefs.GetInt("GameLoop", 0) == 1);
		itsStartGuideLevel = itsGameLevel;
		// With level 5 this gives 742, so the 48-wide guide is centred at 766, which is the centre
		// of the level-5 button at 750 (width 32).
		itsStartGuidePosX = 542 + itsGameLevel*40;
		itsLastGameLevel = itsGameLevel;
		
		// Index 0 stays empty so that GuiHistoryCount draws no result label; ResultTestSequence
		// sets 1 on a clear and 2 on a dead end.
		itsResultTexts = new string[]		{"", "完成", "手詰まり"};
		itsResultIndex = 0;
		
		itsMessageTexts = new string[]		{"全部取れました。", "手詰まりです。", "終了しました。\n\nウインドウを閉じてください。"};
		// A value of -1 hides the message overlay in OnGUI.
		itsMessageIndex = -1;
		
		itsPhase = 0;		// Phase 0 ... Initialize, 1 ... Enable play game, 2 ... Busy
	}

	public virtual IEnumerator Start()
	{
		// Expects child objects named HexBase and DarumaEffect.
		itsHexBase = this.transform.Find("HexBase").GetComponent<HexCoordinateBase>();
		itsFragmentTransform = this.transform.Find("DarumaEffect");
		itsFragmentEmitter = itsFragmentTransform.GetComponent<ParticleSystem>();
		itsFragmentMain = itsFragmentEmitter.main;
		itsAudioEffect = this.transform.Find("DarumaEffect").GetComponent<AudioSource>();
		
		itsMainCamera = Camera.main;
		itsTargetCameraSize = TargetCameraSize();
		itsCurrentCameraSize = itsTargetCameraSize;
		itsMainCamera.orthographicSize = itsCurrentCameraSize;
		
		GameObject[]	aHexTable;
		// The table length sets the cell array size and the history capacity, so a move count can
		// never exceed the number of cells.
		aHexTable = itsHexBase.MakeTable(5, 1.1547f);
		
		itsGameCells = new GameCellAction[aHexTable.Length];
		for (int i = 0; i < aHexTable.Length; i++) itsGameCells[i] = aHexTable[i].GetComponent<GameCellAction>();
		
		itsHistoryTable = new int[aHexTable.Length];
		itsHistoryLimit = aHexTable.Length;
		itsHistoryLength = 0;
		itsHistoryCurrent = 0;
		
		itsGuiMatrix = ScreenManager.GetGuiMatrix(Vector2.zero, 1f, 0f);

		// Short waits spread setup over several frames: cells are set up first, then given daruma,
		// then shuffled.
		yield return new WaitForSeconds(0.1f);
		
		// Flame first Daruma Creation
		foreach (GameCellAction aGameCell in itsGameCells) {
			aGameCell.SetUp(this);
		}		
		yield return new WaitForSeconds(0.1f);
		
		foreach (GameCellAction aGameCell in itsGameCells) {
			aGameCell.MakeDaruma(itsDaruma);
		}		
		yield return new WaitForSeconds(0.1f);
		
		// Flame first game shuffle
		ShuffleGame();
		yield return new WaitForSeconds(0.2f);
		
		itsAudioSource.PlayOneShot(itsClickSoundClip, itsClickSoundLevel);
		this.SendMessage("OpenGame", SendMessageOptions.DontRequireReceiver);
		// Each pass of this loop handles one requested action; only the quit button (phase 9) ends
		// it.
		while (itsPhase < 9) {
			itsPhase = 1;
			
			itsBusyCellCount = 0;
			foreach (GameCellAction aGameCell in itsGameCells) aGameCell.SetAppearanceLevel(2);
			// Phases 1 and 2 stay inside this loop and are changed by Update, OnGUI and SetBusy. A
			// pending face change is applied only in phase 1, so daruma are never rebuilt while
			// cells are busy.
			while (itsPhase < 3) {
				if (itsFaceChangeFlag && itsPhase == 1) {
					foreach (GameCellAction aGameCell in itsGameCells) {
						aGameCell.MakeDaruma(itsDaruma);
					}		
					itsFaceChangeFlag = false;
				}
				yield return null;
			}
			foreach (GameCellAction aGameCell in itsGameCells) aGameCell.SetAppearanceLevel(1);
			switch (itsPhase) {
				// A new game fades the cells, resets their directions, recomputes the camera size
				// because the level may have changed, reshuffles, and saves the level only when it
				// differs from the last saved one.
				case 3:
					itsResultIndex = 0;
					yield return new WaitForSeconds(0.2f);
					foreach (GameCellAction aGameCell in itsGameCells) aGameCell.SetAppearanceLevel(0);
					yield return new WaitForSeconds(0.1f);
					
					foreach (GameCellAction aGameCell in itsGameCells) aGameCell.SetDirection(-1, false);
					itsTargetCameraSize = TargetCameraSize();
					yield return new WaitForSeconds(0.15f);

					ShuffleGame();
					yield return new WaitForSeconds(0.15f);
					if (itsGameLevel != itsLastGameLevel) {
						PlayerPrefs.SetInt("GameLevel", itsGameLevel); 
						itsLastGameLevel = itsGameLevel;
					}
					itsAudioSource.PlayOneShot(itsClickSoundClip, itsClickSoundLevel);
					break;
				case 4:
					// Undoes every move with CellIn from the newest to the oldest, 0.07 s apart,
					// leaving the redo range intact.
					while (0 < itsHistoryCurrent) {
						itsHistoryCurrent--;
						itsGameCells[itsHistoryTable[itsHistoryCurrent]].CellIn();
						yield return new WaitForSeconds(0.07f);
					}
					itsAudioSource.PlayOneShot(itsClickSoundClip, itsClickSoundLevel);
					break;
				case 5:
					// Steps back one move; the click sound plays only if there was a move to undo.
					if (0 < itsHistoryCurrent) {
						itsHistoryCurrent--;
						itsGameCells[itsHistoryTable[itsHistoryCurrent]].CellIn();
						yield return new WaitForSeconds(0.07f);
						itsAudioSource.PlayOneShot(itsClickSoundClip, itsClickSoundLevel);
					}
					break;
				case 6:
					// Redoes the move at the cursor with CellOut and then advances the cursor.
					if (itsHistoryCurrent < itsHistoryLength) {
						itsGameCells[itsHistoryTable[itsHistoryCurrent]].CellOut();
						itsHistoryCurrent++;
						yield return new WaitForSeconds(0.07f);
						itsAudioSource.PlayOneShot(itsClickSoundClip, itsClickSoundLevel);
					}
					break;
				case 7:
					while (itsHistoryCurrent < itsHistoryLength) {
						itsGameCells[itsHistoryTable[itsHistoryCurrent]].CellOut();
						itsHistoryCurrent++;
						yield return new WaitForSeconds(0.07f);
					}
					itsAudioSource.PlayOneShot(itsClickSoundClip, itsClickSoundLevel);
					break;
				case 8:
					// Waits for the help coroutine to finish before the next pass resets the phase
					// to 1.
					yield return StartCoroutine(GetComponent<HelpDisplayManager>().DisplayHelp());
					break;				
			}
		}
		this.SendMessage("CloseGame", SendMessageOptions.DontRequireReceiver);
		yield return new WaitForSeconds(0.2f);
		
		// Fade out daruma
		foreach (GameCellAction aGameCell in itsGameCells) aGameCell.SetAppearanceLevel(0);
		yield return new WaitForSeconds(0.3f);		

		// Application.Quit does nothing in the editor, so message 2 is shown instead and phase 10
		// makes OnGUI draw only disabled buttons.
		if (Application.isEditor) {
			itsMessageIndex = 2;
			itsPhase = 10;
		} else Application.Quit();		
		
		yield break;
	}
	
	//
	// ShuffleGame
	//
	void ShuffleGame ()
	{
		int[]	aShuffleTable;
		GameCellAction	aGameCell;
		
		// Fills, in random order, only the cells whose layer is below the game level, and counts
		// them into itsHistoryLimit; at level 2, for example, only layers 0 and 1 are filled.
		itsHistoryLimit = 0;	
		
		aShuffleTable = RandomOrderGenerator.GenerateTable(itsGameCells.Length);		
		for (int i = 0; i < aShuffleTable.Length; i++) {
			aGameCell = itsGameCells[aShuffleTable[i]];
			if (aGameCell.RefLayer() < itsGameLevel) {
				aGameCell.CellIn();
				itsHistoryLimit++;
			}	
		}
		
		// Clears the history so that every replay button starts disabled.
		itsHistoryLength = 0;
		itsHistoryCurrent = 0;
	}
	
	//
	// Update
	//
	public virtual void Update()
	{
		// Keyboard input is accepted only in phase 1. A Void press in the same frame cancels each
		// command.
		if (itsPhase == 1) {
			if (Input.GetButtonDown("SwitchLoop") && !Input.GetButtonDown("Void")) {
				itsLoopMode = !itsLoopMode;
				PlayerPrefs.SetInt("GameLoop", (itsLoopMode ? 1 : 0));
				// Turning loop mode on right after a clear starts the next game at once.
				if (itsLoopMode && itsResultIndex == 1) itsPhase = 3;
			}
			
			if (Input.GetButtonDown("SwitchZoom") && !Input.GetButtonDown("Void")) {
				itsZoomMode = !itsZoomMode;
				itsTargetCameraSize = TargetCameraSize();
			}
			
			if (Input.GetButtonDown("StartGame") && !Input.GetButtonDown("Void")) itsPhase = 3;			
		}
		
		// Moves at 256 units per second and snaps on overshoot; going from level 5 to 2 covers 742
		// to 622, which is 120 units or about 0.47 s.
		if (itsStartGuideLevel != itsGameLevel) {	
			float	aStartGuideTgtX;
			aStartGuideTgtX = 542 + itsGameLevel*40;
			if (itsStartGuideLevel < itsGameLevel) {
				itsStartGuidePosX += 256 * Time.deltaTime;
				if (aStartGuideTgtX < itsStartGuidePosX) {
					itsStartGuidePosX = aStartGuideTgtX;
					itsStartGuideLevel = itsGameLevel;
				}
			} else {
				itsStartGuidePosX -= 256 * Time.deltaTime;
				if (itsStartGuidePosX < aStartGuideTgtX) {
					itsStartGuidePosX = aStartGuideTgtX;
					itsStartGuideLevel = itsGameLevel;
				}			
			}
		}
		
		// The camera size changes by 12 units per second and is clamped at the target, so the zoom
		// eases toward it instead of jumping.
		if (itsTargetCameraSize != itsCurrentCameraSize) {
			if (itsCurrentCameraSize < itsTargetCameraSize) {
				itsCurrentCameraSize += 12 * Time.deltaTime;
				if (itsTargetCameraSize < itsCurrentCameraSize) itsCurrentCameraSize = itsTargetCameraSize;
			} else {
				itsCurrentCameraSize -= 12 * Time.deltaTime;
				if (itsCurrentCameraSize < itsTargetCameraSize) itsCurrentCameraSize = itsTargetCameraSize;			
			}
			itsMainCamera.orthographicSize = itsCurrentCameraSize;
		}
	}
	
	//
	// TargetCameraSize
	//
	float TargetCameraSize()
	{
		float	aValue;
		float	aRate;
		float	aSize;
		
		if (itsCaptureMode) {
			aValue = 6f;
			aRate = 0.75f;
		} else {
			aValue = itsZoomBase;
			aRate = itsZoomRate;
		}
		
		// In zoom mode, a level below the base is pulled toward the base by (1 - rate). For
		// example, base 6, rate 0.75 and level 2 give 2 + 4*0.25 = 3. A level at or above the base
		// uses the level itself, and with zoom off the size is always the base.
		if (itsZoomMode) if (itsGameLevel < aValue) aSize = itsGameLevel + (aValue - itsGameLevel) * (1f - aRate); else aSize = itsGameLevel; else aSize = aValue;
		
		return aSize;
	}
	
	//
	// OnGUI
	//
	public virtual void OnGUI()
	{
		useGUILayout = false;
		GUI.matrix = itsGuiMatrix;
		
		// Phase 8 draws nothing so the help display has the screen; phases 0, 3, 9 and 10 fall to
		// the default, which draws disabled buttons without the counter.
		switch (itsPhase) {
			case 1:
				GuiButtons();
				GuiHistoryCount();
				break;
			case 2:
			case 4:
			case 5:
			case 6:
			case 7:
				GuiButtonsDisable();
				GuiHistoryCount();
				break;
			case 8:
				break;
			default:
				GuiButtonsDisable();
				break;
		}
		
		// Draws the mask and then the selected message text on top of it.
		if (0 <= itsMessageIndex) {
			GUI.DrawTexture(new Rect(50, -50, 700, 700), itsMessageMaskPicture);
			GUI.Label(new Rect(150, 200, 500, 200), itsMessageTexts[itsMessageIndex], itsMessageStyle);
		}
				
	}
	
	void GuiButtons()
	{
		GUI.DrawTexture(new Rect(itsStartGuidePosX, 52, 48, 24), (!itsLoopMode ? itsStartGuidePicture : itsLoopGuidePicture), ScaleMode.ScaleAndCrop);
		
		// Buttons only set itsPhase and the level; the Start coroutine carries out the action on a
		// later frame.
		if (GUI.Button(new Rect(18, 550, 72, 32), "", itsQuitBtnStyle)) itsPhase = 9;
		if (GUI.Button(new Rect(98, 550, 72, 32), "", itsHelpBtnStyle)) itsPhase = 8;
		if (GUI.Button(new Rect(630, 18, 32, 32), "", itsStart2BtnStyle)) {
			itsGameLevel = 2;
			itsPhase = 3;
		}
		if (GUI.Button(new Rect(670, 18, 32, 32), "", itsStart3BtnStyle)) {
			itsGameLevel = 3;
			itsPhase = 3;
		}
		if (GUI.Button(new Rect(710, 18, 32, 32), "", itsStart4BtnStyle)) {
			itsGameLevel = 4;
			itsPhase = 3;
		}
		if (GUI.Button(new Rect(750, 18, 32, 32), "", itsStart5BtnStyle)) {
			itsGameLevel = 5;
			itsPhase = 3;
		}
		// Undo buttons are active only when there is a move before the cursor; otherwise their
		// inactive pictures are drawn in the same spots.
		if (0 < itsHistoryCurrent) {
			if (GUI.Button(new Rect(630, 550, 32, 32), "", itsTopBtnStyle)) itsPhase = 4;
			if (GUI.Button(new Rect(670, 550, 32, 32), "", itsBwdBtnStyle)) itsPhase = 5;			
		} else {
			GUI.DrawTexture(new Rect(630, 550, 32, 32), itsTopBtnBkPicture);
			GUI.DrawTexture(new Rect(670, 550, 32, 32), itsBwdBtnBkPicture);
		}
		if (itsHistoryCurrent < itsHistoryLength) {
			if (GUI.Button(new Rect(710, 550, 32, 32), "", itsFwdBtnStyle)) itsPhase = 6;
			if (GUI.Button(new Rect(750, 550, 32, 32), "", itsEndBtnStyle)) itsPhase = 7;			
		} else {
			GUI.DrawTexture(new Rect(710, 550, 32, 32), itsFwdBtnBkPicture);
			GUI.DrawTexture(new Rect(750, 550, 32, 32), itsEndBtnBkPicture);
		}
		
	}
	
	void GuiButtonsDisable()
	{
		GUI.DrawTexture(new Rect(itsStartGuidePosX, 52, 48, 24), (!itsLoopMode ? itsStartGuidePicture : itsLoopGuidePicture));
		
		GUI.DrawTexture(new Rect(18, 550, 72, 32), itsQuitBtnBkPicture);
		GUI.DrawTexture(new Rect(98, 550, 72, 32), itsHelpBtnBkPicture);
		GUI.DrawTexture(new Rect(630, 18, 32, 32), itsStart2BtnBkPicture);
		GUI.DrawTexture(new Rect(670, 18, 32, 32), itsStart3BtnBkPicture);
		GUI.DrawTexture(new Rect(710, 18, 32, 32), itsStart4BtnBkPicture);
		GUI.DrawTexture(new Rect(750, 18, 32, 32), itsStart5BtnBkPicture);
		GUI.DrawTexture(new Rect(630, 550, 32, 32), itsTopBtnBkPicture);
		GUI.DrawTexture(new Rect(670, 550, 32, 32), itsBwdBtnBkPicture);
		GUI.DrawTexture(new Rect(710, 550, 32, 32), itsFwdBtnBkPicture);
		GUI.DrawTexture(new Rect(750, 550, 32, 32), itsEndBtnBkPicture);
	}
	
	void GuiHistoryCount()
	{
		int	aRemain;
		
		// The result appears only when the cursor is at the end of the history, so it is hidden
		// while replaying earlier moves.
		if (0 < itsResultIndex && itsHistoryCurrent == itsHistoryLength) GUI.Label(new Rect(676, 434, 60, 20), itsResultTexts[itsResultIndex], itsGameResultStyle);
		aRemain = itsHistoryLimit - itsHistoryCurrent;
		GUI.BeginGroup(new Rect(676, 458, 60, 60));
		// The count shown is the cells still filled (limit minus cursor); a count of 10–19 (for
		// example 12, since 12/10 == 1) gets width 58 instead of 60.
		GUI.Label(new Rect(0, 5, (aRemain / 10 == 1 ? 58 : 60), 40), aRemain.ToString(), itsHistoryCounterStyle);
		GUI.Label(new Rect(0, 45, 55, 14), "/ " + itsHistoryLimit, itsHistoryLimitStyle);
		GUI.EndGroup();
	}

	//
	// HistoryStep
	//
	public virtual void HistoryStep(int theOccurrenceId)
	{
		// Writes at the cursor and cuts the length back to it, so a new move discards any redo
		// tail: with current 3 and length 5, slot 3 is written and both become 4.
		itsHistoryTable[itsHistoryCurrent] = theOccurrenceId;
		itsHistoryCurrent++;
		itsHistoryLength = itsHistoryCurrent;
		StartCoroutine(ResultTestSequence());
	}

	/// <summary>
	/// Directions below zero are ignored, a positive one sets theTestFlag1, and zero sets
	/// theTestFlag2. Any zero means play continues and nothing happens. Otherwise, any positive
	/// direction means a dead end, and none at all means a clear.
	/// </summary>
	IEnumerator ResultTestSequence()
	{
		GameCellAction	theGameCell;
		int				theDirection;
		bool			theTestFlag1;
		bool			theTestFlag2;
		
		itsResultIndex = 0;
		theTestFlag1 = false;
		theTestFlag2 = false;
		
		foreach (GameCellAction aGameCell in itsGameCells) {
			theGameCell = aGameCell;
			theDirection = theGameCell.RefDirection();
			if (0 <= theDirection) if (0 < theDirection) theTestFlag1 = true; else theTestFlag2 = true;
		}
		
		if (!theTestFlag2) {
			// Holds the busy phase for the whole message display so that input stays blocked.
			SetBusy(true);
			yield return new WaitForSeconds(0.5f);
			
			if (theTestFlag1) {
				itsResultIndex = 2;
				itsMessageIndex = 1;
				yield return new WaitForSeconds(0.1f);
				itsAudioSource.PlayOneShot(itsDeadendSoundClip, itsDeadendSoundLevel);
				yield return new WaitForSeconds(1.9f);
				itsMessageIndex = -1;
				yield return new WaitForSeconds(0.3f);
				SetBusy(false);
			} else {
				itsResultIndex = 1;
				itsMessageIndex = 0;
				yield return new WaitForSeconds(0.1f);
				itsAudioSource.PlayOneShot(itsClearSoundClip, itsClearSoundLevel);
				yield return new WaitForSeconds(1.9f);
				itsMessageIndex = -1;
				yield return new WaitForSeconds(0.3f);
				SetBusy(false);
				while (1 < itsPhase) yield return null;
				if (itsLoopMode) itsPhase = 3;
			}
		}
	}

	//
	// SetBusy
	//
	public virtual void SetBusy(bool theStatus)
	{
		// Entering busy from phase 1 moves to phase 2 and dims every cell, while a release in
		// phase 1 only prints an error. In phase 2 calls are counted, and the last release
		// restores phase 1 and full appearance. Other phases ignore the call.
		if (itsPhase == 1) if (theStatus) {
			itsBusyCellCount++;
			itsPhase = 2;
			foreach (GameCellAction aCell in itsGameCells) aCell.SetAppearanceLevel(1);
		} else
			print("Busy count error.");
		else if (itsPhase == 2) {
			if (theStatus) itsBusyCellCount++; else {
				itsBusyCellCount--;
				if (itsBusyCellCount < 1) {
					itsPhase = 1;
					foreach (GameCellAction aCell in itsGameCells) aCell.SetAppearanceLevel(2);
				}
			}
		}
	}

	//
	// FaceChange
	//
	public virtual void FaceChange()
	{
		// Only sets a flag; the Start loop rebuilds the daruma on its next phase-1 frame.
		itsFaceChangeFlag = true;
	}

	//
	// SetFragmentColor
	//
	public virtual void SetFragmentColor(Color theColor)
	{
		// Changes the start colour for particles emitted after this call.
		itsFragmentMain.startColor = theColor;
	}

	//
	// DarumaEffect
	//
	public virtual void DarumaEffect(Vector3 thePosition)
	{
		// Plays the effect sound, moves the emitter to the given position and emits 80 particles
		// there in one burst.
		itsAudioEffect.Play();
		itsFragmentTransform.position = thePosition;
		itsFragmentEmitter.Emit(80);
	}
	
	//
	// ChangeGuiMatrix
	//
	public virtual void ChangeGuiMatrix(Matrix4x4 theGuiMatrix)
	{
		// Replaces the matrix that OnGUI applies on every frame.
		itsGuiMatrix = theGuiMatrix;		
	}
    
}
