/*
 * Draws the fixed game-screen frame in every OnGUI pass. It draws a main frame picture, two 64x64
 * frame pictures along the bottom and the version string, which Awake reads from a TextAsset. All
 * drawing goes through a GUI matrix taken from ScreenManager in Start, which ChangeGuiMatrix can
 * replace later. The rectangles are therefore given in layout coordinates that the matrix maps to
 * the screen.
 */
using UnityEngine;

//########################################################################
// ゲーム画面基本表示
//########################################################################
[System.Serializable]
public class GuiBaseDisplay : MonoBehaviour {

// 公開パラメータ (スクリプト以外)の宣言

	// バージョン文字列
	public TextAsset itsVersionText;
	// バージョン文字表示スタイル
	public GUIStyle itsVersionStyle;

	// 物枠画像
	public Texture2D itsMainFramePicture;
	// カウンター枠画像
	public Texture2D itsCounterFramePicture;
	// ボリューム枠画像
	public Texture2D itsVolumeFramePicture;

// 非公開メンバ変数の宣言

	// バージョン文字列
	private string itsVersionString;

	// GUI変換マトリクス
	private Matrix4x4 itsGuiMatrix;

//========================================================================
// 起動時処理(Awake)
//------------------------------------------------------------------------
public virtual void Awake () {
	// バージョン文字列
	itsVersionString = itsVersionText.text;
}

//========================================================================
// 初期化処理(Start)
//------------------------------------------------------------------------
public virtual void Start () {
	itsGuiMatrix = ScreenManager.GetGuiMatrix (Vector2.zero, 1, 0);
}


//========================================================================
// GUI表示(OnGUI)
//------------------------------------------------------------------------
public virtual void OnGUI () {
	// Turns off GUILayout for this component, so Unity skips the layout pass; only fixed-rectangle
	// GUI calls are made here.
	useGUILayout = false;

	// The matrix has to be set before the draws because each one is transformed by the current
	// GUI.matrix.
	GUI.matrix = itsGuiMatrix;
	// The rectangle runs 5 units past each edge of the 800x600 area, so the frame picture covers
	// the borders fully.
	GUI.DrawTexture (new Rect (-5, -5, 810, 610), itsMainFramePicture);
	GUI.DrawTexture (new Rect (674, 456, 64, 64), itsCounterFramePicture);
	GUI.DrawTexture (new Rect (62, 456, 64, 64), itsVolumeFramePicture);

	GUI.Label (new Rect (40, 70, 100, 15), itsVersionString, itsVersionStyle);
}


//========================================================================
// GUI変換マトリクス変更(ChangeGuiMatrix)
//------------------------------------------------------------------------
public virtual void ChangeGuiMatrix (Matrix4x4 theGuiMatrix) {

	// The new matrix is used from the next OnGUI pass onward.
	itsGuiMatrix = theGuiMatrix;
}
}
