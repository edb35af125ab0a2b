/*
 * Shows a hover-activated volume panel and commits volume changes after the buttons are released.
 * itsSettingMode drives everything. OnGUI moves it from 0 to 1 when the pointer is over the hidden
 * tooltip area, and to 2 while an arrow button is held. The Start coroutine moves it back from 2
 * to 1 once the hold has ended, saving preferences and fading the loop sound, and from 1 to 0 when
 * its deadline passes. OpenGame and CloseGame open and close the panel from outside.
 */
using UnityEngine;
using System.Collections;

public class AudioVolumeController : MonoBehaviour {
	public Texture2D				itsVolumeLevelPicture;
	public Texture2D				itsVolumeMutePicture;
	public GUIStyle					itsGuideStyle;
	public GUIStyle					itsUpBtnStyle;
	public GUIStyle					itsDnBtnStyle;
	
	private AudioVolumeManager		itsAudioVolumeManager;
	private HelpDisplayManager		itsHelpDisplayManager;
	private LoopAudio				itsLoopAudio;
	private float					itsCurrentLevel;
	/// <summary>
	/// Awake sets this to -1 (closed). While it is -1, neither the hover check nor the timer loop
	/// reacts, until OpenGame sets it to 0.
	/// </summary>
	private int						itsSettingMode;
		// 0:Absent, 1:Present, 2:Active
	private float					itsSettingWait1;
	/// <summary>
	/// Deadline, 0.5 s after the last frame a button was held, after which mode 2 saves preferences
	/// and returns to mode 1.
	/// </summary>
	private float					itsSettingWait2;
	private Matrix4x4				itsGuiMatrix;
	
	
	public void Awake () {
		itsAudioVolumeManager = GetComponent(typeof(AudioVolumeManager)) as AudioVolumeManager;
		itsHelpDisplayManager = GetComponent(typeof(HelpDisplayManager)) as HelpDisplayManager;
		itsLoopAudio = transform.Find("VolumeEffect").GetComponent(typeof(LoopAudio)) as LoopAudio;
		itsSettingMode = -1;
		itsSettingWait1 = 0.0f;
		itsSettingWait2 = 0.0f;
	}
	
	public IEnumerator Start () {
		itsCurrentLevel = itsAudioVolumeManager.RefVolumePosition();
		itsGuiMatrix = ScreenManager.GetGuiMatrix(Vector2.zero, 1.0f, 0);
		yield return new WaitForSeconds(0.5f);
		
		// Polls every 0.1 s, so each deadline fires up to about 0.1 s late.
		while (true) {
			switch (itsSettingMode) {
			case 1:
				if (itsSettingWait1 < Time.time) itsSettingMode = 0;
				break;
			
			case 2:
				if (itsSettingWait2 < Time.time) {
					itsAudioVolumeManager.SavePrefs();
					itsLoopAudio.StopAudio(0.3f);
					itsSettingMode = 1;
				}
				break;
			}
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	public void OnGUI () {
		if (! itsHelpDisplayManager.GetHelpAbsent()) return;
		
		useGUILayout = false;
		
		GUI.matrix = itsGuiMatrix;
		
		
		// Empty group used only as a hover detector: GUI.tooltip equals this text only while the
		// pointer is over the rectangle.
		GUI.BeginGroup(new Rect(48, 456, 92, 64), new GUIContent(string.Empty, "VolumeController"));
		GUI.EndGroup();
		
		
		GUI.BeginGroup(new Rect(48, 432, 92, 88), string.Empty);
			if (0 < itsSettingMode) {
				GUI.Label(new Rect(0, 0, 92, 20), "＜音量＞", itsGuideStyle);
				
				if (GUI.RepeatButton(new Rect(0, 24, 16, 64), string.Empty, itsDnBtnStyle)) {
					// RepeatButton is true on each frame it is held, so the level moves 100 units
					// per second. Holding for 2 s from 500 gives 300; the result is clamped to
					// 0..1000 and rounded before it is passed on.
					itsCurrentLevel -= Time.deltaTime * 100;
					if (itsCurrentLevel < 0) itsCurrentLevel = 0;
					
					itsAudioVolumeManager.SetVolumePosition(Mathf.RoundToInt(itsCurrentLevel));
					itsLoopAudio.PlayAudio(0.2f);
					itsSettingMode = 2;
					itsSettingWait2 = Time.time + 0.5f;
				}
				if (GUI.RepeatButton(new Rect(92-16, 24, 16, 64), string.Empty, itsUpBtnStyle)) {
					itsCurrentLevel += Time.deltaTime * 100;
					if (1000 < itsCurrentLevel) itsCurrentLevel = 1000;
					
					itsAudioVolumeManager.SetVolumePosition(Mathf.RoundToInt(itsCurrentLevel));
					itsLoopAudio.PlayAudio(0.2f);
					itsSettingMode = 2;
					itsSettingWait2 = Time.time + 0.5f;
				}
			}
		GUI.EndGroup();
		
		
		switch (itsSettingMode) {
		case 0:
			if (GUI.tooltip == "VolumeController") {
				itsSettingMode = 1;
				itsSettingWait1 = Time.time + 1;
			}
			break;
		
		case 1:
			if (GUI.tooltip == "VolumeController") itsSettingWait1 = Time.time + 1;
			break;
		
		case 2:
			// While adjusting, the panel stays visible for 0.5 s after the commit.
			itsSettingWait1 = Time.time + 0.5f;
			break;
		}
		
		
		// Below 0.5 the rounded position is 0, so the mute picture is drawn. Otherwise the level
		// picture is drawn with a scale of level×0.0004, for example 0.4 at 1000.
		if (itsCurrentLevel < 0.5f) GUI.DrawTexture(new Rect(48+44, 472, 32, 32), itsVolumeMutePicture);
		else {
			GUI.matrix = ScreenManager.GetGuiMatrix(new Vector2(0.1175f, 0.8133f), itsCurrentLevel*0.0004f, 0);
			GUI.DrawTexture(new Rect(-64, -64, 128, 128), itsVolumeLevelPicture);
		}
		
	}
	
	public void OpenGame () {
		if (itsSettingMode < 0) itsSettingMode = 0;
	}
	
	public void CloseGame () {
		// Mode 2 commits the pending change with a shorter fade than the timer loop uses. Modes 0
		// and 1 simply close, and mode -1 returns without changing anything.
		switch (itsSettingMode) {
		case 2:
			itsAudioVolumeManager.SavePrefs();
			itsLoopAudio.StopAudio(0.1f);
			break;
		
		case 0:
		case 1:
			break;
		
		default:
			return;
		}
		
		itsSettingMode = -1;
	}
	
	/// <summary>
	/// Only the panel drawing uses this matrix; the level picture builds its own matrix each frame.
	/// </summary>
	public void ChangeGuiMatrix (Matrix4x4 theGuiMatrix) {
		itsGuiMatrix = theGuiMatrix;
	}
}
