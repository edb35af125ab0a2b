/*
 * Chooses which daruma face is shown, records which faces the player may pick, and draws the face
 * selector and the face's comment. Awake builds a per-face access table from saved PlayerPrefs
 * data, each face's access type and today's date. The Start coroutine applies the saved face and
 * then polls the selector state every 0.1 s. OnGUI changes the selection through the arrow
 * buttons, and Update fades the comment and reads digit keys into a seven-digit code that can
 * unlock faces. OpenGame must run before the selector arrows appear, and a pick is applied after a
 * one-second pause or at once by CloseGame.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class DarumaFaceManager : MonoBehaviour
{
	public DarumaFace[] itsDarumaFaces;
	public GUIStyle itsFaceNameStyle;
	public GUIStyle itsCommentStyle;
	public GUIStyle itsUpBtnStyle;
	public GUIStyle itsDnBtnStyle;
	public AudioClip itsBeepSoundClip;
	public float itsBeepSoundLevel;
	public AudioClip itsBellSoundClip;
	public float itsBellSoundLevel;
	private Renderer itsRenderer;
	private Renderer itsSubRenderer;
	private GameMasterController itsGameMasterController;
	private HelpDisplayManager itsHelpDisplayManager;
	/// <summary>
	/// One state per face: 0 never offered, 1 locked, 2 unlocked in this session, 3 kept. The arrow
	/// buttons skip every face below 2.
	/// </summary>
	private int[] itsAccessTable;
	private int itsAccessTableSize;
	/// <summary>
	/// Digits typed so far, kept as a number; itsAccessKeyIndex counts them, and a count of 7 means
	/// typing is shut off.
	/// </summary>
	private int itsAccessKey;
	private int itsAccessKeyIndex;
	private int itsCurrentFace;
	private string itsComment;
	/// <summary>
	/// 2 holds the comment fully visible until itsCommentTime, 1 fades it out, 0 hides it.
	/// </summary>
	private int itsCommentPhase;
	private float itsCommentTime;
	private float itsCommentAlpha;
	private int itsSelectFace;
	private string itsSelectName;
	private Texture2D itsSelectIcon;
	/// <summary>
	/// -1 selector closed, 0 open but idle, 1 arrows shown until itsSelectWait1, 2 a new pick waits
	/// until itsSelectWait2 before it is applied.
	/// </summary>
	private int itsSelectMode;
	private float itsSelectWait1;
	private float itsSelectWait2;
	/// <summary>
	/// Goes from 0 up past 1 while the icons slide; any value above 1 means no slide is running.
	/// </summary>
	private float itsTransitionRate;
	private float itsTransitionDirection;
	private Texture2D itsTransitionIcon;
	private Matrix4x4 itsGuiMatrix;
	
	public virtual void Awake()
	{
		var now = default(DateTime);
		var today = default(int);
		var accessType = default(int);
		var keys = default(int[]);
		var matched = default(bool);
		var keyIndex = default(int);
		var faceIndex = default(int);
		itsRenderer = GetComponent<Renderer>();
		itsGameMasterController = GetComponent<GameMasterController>();
		itsHelpDisplayManager = GetComponent<HelpDisplayManager>();
		// The table gets one slot per face, so a saved table of another length is cut or padded
		// with zeros.
		itsAccessTableSize = itsDarumaFaces.Length;
		itsAccessTable = this.GetAccessTable();
		if (itsAccessTable != null)
		{
			if (itsAccessTable.Length != itsAccessTableSize)
			{
				itsAccessTable = this.AdjustAccessTable(itsAccessTableSize, itsAccessTable);
			}
		}
		else
		{
			itsAccessTable = this.AdjustAccessTable(itsAccessTableSize, itsAccessTable);
		}
		now = DateTime.Now;
		// Encodes the date as month times 100 plus day, so 14 March becomes 314, to compare with
		// the date keys of type 3 faces.
		today = now.Month * 100 + now.Day;
		// Shuts off code typing until "." is pressed on a face of access type 2.
		this.LockAccessKey();
		faceIndex = 0;
		while (faceIndex < itsAccessTableSize)
		{
			if (itsDarumaFaces[faceIndex])
			{
				accessType = itsDarumaFaces[faceIndex].itsAccessType;
				switch (accessType)
				{
				case 0:
					itsAccessTable[faceIndex] = 0;
					break;
				case 1:
				case 2:
					itsAccessTable[faceIndex] = 3;
					break;
				default:
					// Type 3 and higher faces that were already kept stay at 3; others are
					// rebuilt, so an unlock that was never applied drops back to 1 on the next
					// launch.
					if (itsAccessTable[faceIndex] < 3)
					{
						if (accessType == 3)
						{
							matched = false;
							if (itsDarumaFaces[faceIndex].itsAccessKey != null && 0 < itsDarumaFaces[faceIndex].itsAccessKey.Length)
							{
								keys = itsDarumaFaces[faceIndex].itsAccessKey;
								keyIndex = 0;
								while (keyIndex < keys.Length)
								{
									if (keys[keyIndex] == today)
									{
										matched = true;
									}
									keyIndex++;
								}
							}
							itsAccessTable[faceIndex] = (!matched ? 1 : 2);
						}
						else
						{
							itsAccessTable[faceIndex] = 1;
						}
					}
					break;
				}
			}
			else
			{
				itsAccessTable[faceIndex] = 0;
			}
			faceIndex++;
		}
		this.SetAccessTable(itsAccessTable);
		// With -1 the first SetDarumaFace call always counts as a change.
		itsCurrentFace = -1;
		itsSelectFace = PlayerPrefs.GetInt("DarumaFaceIndex", 0);
		// A saved face that is not kept falls back to face 0.
		if (itsAccessTable[itsSelectFace] < 3)
		{
			itsSelectFace = 0;
		}
		itsComment = itsDarumaFaces[itsSelectFace].itsComment;
		if (0 < itsComment.Length)
		{
			itsCommentPhase = 2;
			itsCommentTime = Time.time + 5.5F;
			itsCommentAlpha = 1;
			itsCommentStyle.normal.textColor = itsDarumaFaces[itsSelectFace].itsCommentColor;
		}
		else
		{
			itsCommentPhase = 0;
			itsCommentTime = 0;
			itsCommentAlpha = 0;
		}
		itsSelectName = itsDarumaFaces[itsSelectFace].itsName;
		itsSelectIcon = itsDarumaFaces[itsSelectFace].itsIcon;
		itsSelectMode = -1;
		itsSelectWait1 = 0;
		itsSelectWait2 = 0;
		itsTransitionRate = 1.1F;
	}
	
	/// <summary>
	/// Copies the old entries into a table of the new size and fills any added slots with 0; a null
	/// old table gives all zeros.
	/// </summary>
	private int[] AdjustAccessTable(int theSize, int[] theOldTable)
	{
		var newTable = default(int[]);
		var oldSize = default(int);
		var index = default(int);
		newTable = new int[theSize];
		oldSize = (theOldTable == null) ? (0) : (theOldTable.Length);
		index = 0;
		while (index < theSize)
		{
			newTable[index] = ((index >= oldSize) ? (0) : (theOldTable[index]));
			index++;
		}
		return newTable;
	}
	
	public virtual IEnumerator Start()
	{
		itsSubRenderer = transform.Find("BackgroundSubPlane").GetComponent<Renderer>();
		itsGuiMatrix = ScreenManager.GetGuiMatrix(Vector2.zero, 1, 0);
		// Waits one frame so that the other components have finished their own setup before the
		// face is applied.
		yield return null;
		this.StartupDarumaFace(itsSelectFace);
		yield return new WaitForSeconds(0.5F);
		while (true)
		{
			switch (itsSelectMode)
			{
			case 0:
				break;
			case 1:
				if (itsSelectWait1 < Time.time)
				{
					itsSelectMode = 0;
				}
				break;
			case 2:
				if (itsSelectWait2 < Time.time)
				{
					if (itsSelectFace != itsCurrentFace)
					{
						// Applying a face that was unlocked this session makes it kept and saves
						// the table.
						if (itsAccessTable[itsSelectFace] == 2)
						{
							itsAccessTable[itsSelectFace] = 3;
							this.SetAccessTable(itsAccessTable);
						}
						// Typing a code must start again with "." after each face change.
						this.LockAccessKey();
						this.ChangeDarumaFace(itsSelectFace);
						itsComment = itsDarumaFaces[itsSelectFace].itsComment;
						if (0 < itsComment.Length)
						{
							itsCommentPhase = 2;
							itsCommentTime = Time.time + 5F;
							itsCommentAlpha = 1;
							itsCommentStyle.normal.textColor = itsDarumaFaces[itsSelectFace].itsCommentColor;
						}
						else
						{
							itsCommentPhase = 0;
							itsCommentTime = 0;
							itsCommentAlpha = 0;
						}
					}
					itsSelectMode = 1;
				}
				break;
			}
			yield return new WaitForSeconds(0.1F);
		}
	}
	
	public virtual void Update()
	{
		switch (itsCommentPhase)
		{
		case 0:
			break;
		case 2:
			if (itsCommentTime < Time.time)
			{
				itsCommentPhase = 1;
			}
			break;
		case 1:
			// Fades at 0.5 per second, so the fade from full alpha takes about 2 seconds.
			itsCommentAlpha -= 0.5F * Time.deltaTime;
			if (itsCommentAlpha < 0)
			{
				var hiddenColor = itsCommentStyle.normal.textColor;
				hiddenColor.a = 0;
				itsCommentStyle.normal.textColor = hiddenColor;
				itsCommentPhase = 0;
			}
			else
			{
				var fadingColor = itsCommentStyle.normal.textColor;
				fadingColor.a = itsCommentAlpha;
				itsCommentStyle.normal.textColor = fadingColor;
			}
			break;
		}
		// Digit keys count only while the face shown has access type 2; the bracketed names are
		// the keypad keys.
		if (0 <= itsCurrentFace && itsDarumaFaces[itsCurrentFace].itsAccessType == 2)
		{
			if (Input.GetKeyDown(".") || Input.GetKeyDown("[.]"))
			{
				this.ClearAccessKey();
			}
			if (Input.GetKeyDown("0") || Input.GetKeyDown("[0]"))
			{
				this.MakeAccessKey(0);
			}
			if (Input.GetKeyDown("1") || Input.GetKeyDown("[1]"))
			{
				this.MakeAccessKey(1);
			}
			if (Input.GetKeyDown("2") || Input.GetKeyDown("[2]"))
			{
				this.MakeAccessKey(2);
			}
			if (Input.GetKeyDown("3") || Input.GetKeyDown("[3]"))
			{
				this.MakeAccessKey(3);
			}
			if (Input.GetKeyDown("4") || Input.GetKeyDown("[4]"))
			{
				this.MakeAccessKey(4);
			}
			if (Input.GetKeyDown("5") || Input.GetKeyDown("[5]"))
			{
				this.MakeAccessKey(5);
			}
			if (Input.GetKeyDown("6") || Input.GetKeyDown("[6]"))
			{
				this.MakeAccessKey(6);
			}
			if (Input.GetKeyDown("7") || Input.GetKeyDown("[7]"))
			{
				this.MakeAccessKey(7);
			}
			if (Input.GetKeyDown("8") || Input.GetKeyDown("[8]"))
			{
				this.MakeAccessKey(8);
			}
			if (Input.GetKeyDown("9") || Input.GetKeyDown("[9]"))
			{
				this.MakeAccessKey(9);
			}
		}
	}
	
	private void LockAccessKey()
	{
		itsAccessKey = 0;
		itsAccessKeyIndex = 7;
	}
	
	private void ClearAccessKey()
	{
		itsAccessKey = 0;
		itsAccessKeyIndex = 0;
	}
	
	/// <summary>
	/// Appends one decimal digit while fewer than 7 have been typed; the seventh digit tests the
	/// code. For example 1, 2, 3, 4, 5, 6, 7 gives 1234567.
	/// </summary>
	private void MakeAccessKey(int theValue)
	{
		if (itsAccessKeyIndex < 7)
		{
			itsAccessKey *= 10;
			itsAccessKey += theValue;
			itsAccessKeyIndex++;
			if (itsAccessKeyIndex == 7)
			{
				this.TestAccessKey(itsAccessKey);
			}
		}
	}
	
	private void TestAccessKey(int theKey)
	{
		var faceIndex = default(int);
		// A code that starts with 0 is below 1000000 and matches nothing.
		if (1000000 <= theKey)
		{
			faceIndex = 0;
			while (faceIndex < itsAccessTableSize)
			{
				if (itsAccessTable[faceIndex] == 1 && itsDarumaFaces[faceIndex].itsAccessKey != null && 0 < itsDarumaFaces[faceIndex].itsAccessKey.Length)
				{
					switch (itsDarumaFaces[faceIndex].itsAccessType)
					{
					// Type 4 faces need all seven digits to equal their first key. The unlock is
					// not saved until the face is applied.
					case 4:
						if (itsDarumaFaces[faceIndex].itsAccessKey[0] == theKey)
						{
							itsAccessTable[faceIndex] = 2;
							GetComponent<AudioSource>().PlayOneShot(itsBellSoundClip, itsBellSoundLevel);
						}
						break;
					default:
						// Other types need a code above 9990100, and its last four digits must
						// equal the first key: 9991234 checks against 1234.
						if (9990100 < theKey && itsDarumaFaces[faceIndex].itsAccessKey[0] == theKey % 10000)
						{
							itsAccessTable[faceIndex] = 2;
							GetComponent<AudioSource>().PlayOneShot(itsBellSoundClip, itsBellSoundLevel);
						}
						break;
					}
				}
				faceIndex++;
			}
		}
	}
	
	public virtual void OnGUI()
	{
		if (itsHelpDisplayManager.GetHelpAbsent())
		{
			useGUILayout = false;
			GUI.matrix = itsGuiMatrix;
			// The tooltip text lets the switch at the end tell when the pointer is over this
			// group.
			GUI.BeginGroup(new Rect(660, 80, 92, 88), new GUIContent(string.Empty, "FaceSelector"));
			GUI.BeginGroup(new Rect(14, 0, 64, 64));
			if (1 < itsTransitionRate)
			{
				if (itsSelectIcon)
				{
					GUI.DrawTexture(new Rect(0, 0, 64, 64), itsSelectIcon);
				}
			}
			else
			{
				if (itsSelectIcon)
				{
					// The new icon comes in from 64 pixels to the side of the move while the old
					// icon leaves on the other side; at 8 per second the slide takes about 0.125
					// s.
					GUI.DrawTexture(new Rect(64 * itsTransitionDirection * (1 - itsTransitionRate), 0, 64, 64), itsSelectIcon);
				}
				if (itsTransitionIcon)
				{
					GUI.DrawTexture(new Rect(-64 * itsTransitionDirection * itsTransitionRate, 0, 64, 64), itsTransitionIcon);
				}
				if (Event.current.type == EventType.Repaint)
				{
					// Advances only on Repaint, because OnGUI runs more than once per frame.
					itsTransitionRate += 8 * Time.deltaTime;
				}
			}
			GUI.EndGroup();
			GUI.Label(new Rect(0, 68, 92, 20), itsSelectName, itsFaceNameStyle);
			if (0 < itsSelectMode)
			{
				if (GUI.Button(new Rect(0, 0, 16, 64), string.Empty, itsDnBtnStyle))
				{
					// Adding itsAccessTableSize - 1 steps back one place and wraps 0 round to the
					// last face; the loop then skips faces below 2.
					itsSelectFace = (itsSelectFace + itsAccessTableSize - 1) % itsAccessTableSize;
					while (itsAccessTable[itsSelectFace] < 2)
					{
						itsSelectFace = (itsSelectFace + itsAccessTableSize - 1) % itsAccessTableSize;
					}
					itsTransitionRate = 0;
					itsTransitionDirection = -1;
					itsTransitionIcon = itsSelectIcon;
					itsSelectName = itsDarumaFaces[itsSelectFace].itsName;
					itsSelectIcon = itsDarumaFaces[itsSelectFace].itsIcon;
					itsSelectMode = 2;
					// Start applies the pick when one second has passed since the last press.
					itsSelectWait2 = Time.time + 1;
				}
				if (GUI.Button(new Rect(76, 0, 16, 64), string.Empty, itsUpBtnStyle))
				{
					itsSelectFace = (itsSelectFace + 1) % itsAccessTableSize;
					while (itsAccessTable[itsSelectFace] < 2)
					{
						itsSelectFace = (itsSelectFace + 1) % itsAccessTableSize;
					}
					itsTransitionRate = 0;
					itsTransitionDirection = 1;
					itsTransitionIcon = itsSelectIcon;
					itsSelectName = itsDarumaFaces[itsSelectFace].itsName;
					itsSelectIcon = itsDarumaFaces[itsSelectFace].itsIcon;
					itsSelectMode = 2;
					itsSelectWait2 = Time.time + 1;
				}
			}
			GUI.EndGroup();
			if (0 < itsCommentPhase)
			{
				GUI.Label(new Rect(240, 570, 320, 20), itsComment, itsCommentStyle);
			}
			switch (itsSelectMode)
			{
			case 0:
				if (GUI.tooltip == "FaceSelector")
				{
					itsSelectMode = 1;
					itsSelectWait1 = Time.time + 1;
				}
				break;
			case 1:
				if (GUI.tooltip == "FaceSelector")
				{
					itsSelectWait1 = Time.time + 1;
				}
				break;
			case 2:
				// Keeps the arrows up for half a second after a pending pick is applied.
				itsSelectWait1 = Time.time + 0.5F;
				break;
			}
		}
	}
	
	private void StartupDarumaFace(int theFaceIndex)
	{
		this.SetDarumaFace(theFaceIndex);
	}
	
	/// <summary>
	/// Beeps only when the face actually changes; startup applies the saved face without a sound.
	/// </summary>
	private void ChangeDarumaFace(int theFaceIndex)
	{
		if (this.SetDarumaFace(theFaceIndex))
		{
			GetComponent<AudioSource>().PlayOneShot(itsBeepSoundClip, itsBeepSoundLevel);
		}
	}
	
	private bool SetDarumaFace(int theFaceIndex)
	{
		var face = default(DarumaFace);
		var delegateFace = default(DarumaFace);
		var materials = default(Material[]);
		var fragmentColor = default(Color);
		var darumaObject = default(GameObject);
		var changed = default(bool);
		changed = false;
		if (theFaceIndex != itsCurrentFace)
		{
			itsCurrentFace = theFaceIndex;
			face = itsDarumaFaces[itsCurrentFace];
			// The delegate face supplies the materials, daruma object and fragment colour that
			// this face leaves out.
			delegateFace = itsDarumaFaces[face.itsDelegate];
			materials = face.itsBackgroundPlaneMaterials;
			// Needs exactly two materials: the first goes to the sub plane and the second to the
			// main plane. Any other count uses the delegate's first two.
			if (materials.Length == 2)
			{
				itsSubRenderer.material = materials[0];
				itsRenderer.material = materials[1];
			}
			else
			{
				itsSubRenderer.material = delegateFace.itsBackgroundPlaneMaterials[0];
				itsRenderer.material = delegateFace.itsBackgroundPlaneMaterials[1];
			}
			darumaObject = face.itsDarumaObject;
			if (darumaObject)
			{
				itsGameMasterController.itsDaruma = darumaObject;
				itsGameMasterController.FaceChange();
			}
			else
			{
				itsGameMasterController.itsDaruma = delegateFace.itsDarumaObject;
				itsGameMasterController.FaceChange();
			}
			fragmentColor = face.itsFragmentColor;
			// A colour with zero alpha counts as unset, so the delegate's colour is used.
			if (0 < fragmentColor.a)
			{
				itsGameMasterController.SetFragmentColor(fragmentColor);
			}
			else
			{
				itsGameMasterController.SetFragmentColor(delegateFace.itsFragmentColor);
			}
			PlayerPrefs.SetInt("DarumaFaceIndex", itsCurrentFace);
			changed = true;
		}
		return changed;
	}
	
	/// <summary>
	/// Opens the selector only when it is closed, so a pending pick is kept.
	/// </summary>
	public virtual void OpenGame()
	{
		if (itsSelectMode < 0)
		{
			itsSelectMode = 0;
		}
	}

	public virtual void CloseGame()
	{
		// Applies a pending pick at once instead of waiting for the timer, and then closes the
		// selector; a selector that is already closed is left alone.
		var mode = itsSelectMode;
		switch (mode)
		{
		case 2:
			if (itsSelectFace != itsCurrentFace)
			{
				// A freshly unlocked face applied here becomes permanent too.
				if (itsAccessTable[itsSelectFace] == 2)
				{
					itsAccessTable[itsSelectFace] = 3;
					this.SetAccessTable(itsAccessTable);
				}
				this.ChangeDarumaFace(itsSelectFace);
			}
			break;
		case 1:
		case 0:
			break;
		default:
			return;
		}
		itsSelectMode = -1;
	}

	private int[] GetAccessTable()
	{
		var text = default(string);
		var parts = default(string[]);
		var table = default(int[]);
		var index = default(int);
		text = PlayerPrefs.GetString("AccessTable", string.Empty);
		if (0 < text.Length)
		{
			// Split with no arguments splits on whitespace, matching the spaces that
			// SetAccessTable puts between entries.
			parts = text.Split();
			table = (new int[parts.Length]);
			index = 0;
			while (index < parts.Length)
			{
				// Undoes the padding from SetAccessTable. Stored 251403 gives 1403 after % 10000
				// and 3 after % 7.
				table[index] = Convert.ToInt32(parts[index]) % 10000 % 7;
				index++;
			}
		}
		else
		{
			table = null;
		}
		return table;
	}
	
	private void SetAccessTable(int[] theTable)
	{
		var text = default(string);
		var parts = default(string[]);
		var index = default(int);
		var noise = default(int);
		text = string.Empty;
		if (theTable != null && 0 < theTable.Length)
		{
			parts = new string[theTable.Length];
			index = 0;
			while (index < theTable.Length)
			{
				// The first term is a multiple of 10000 and the second a multiple of 7 below
				// 10000, so % 10000 and then % 7 give back a value from 0 to 6. For example 25 and
				// 200 give 251400.
				noise = UnityEngine.Random.Range(10, 100) * 10000 + UnityEngine.Random.Range(143, 1427) * 7;
				parts[index] = (theTable[index] + noise).ToString("D");
				index++;
			}
			text = string.Join(" ", parts);
		}
		PlayerPrefs.SetString("AccessTable", text);
	}

	public virtual void ChangeGuiMatrix(Matrix4x4 theGuiMatrix)
	{
		itsGuiMatrix = theGuiMatrix;
	}
}
