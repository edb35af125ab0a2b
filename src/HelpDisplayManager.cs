/*
 * Shows paged help text over the screen, with navigation buttons and slide transitions, all driven
 * by a phase number. The caller starts DisplayHelp as a coroutine. It sets phase 1 (background
 * only), after 0.2 s sets phase 2 (interactive), waits until the return button sets phase 9, and
 * after another 0.2 s sets phase 0 again. GetHelpAbsent reports phase 0. OnGUI draws according to
 * the phase: 2 shows the page with live buttons, 4 and 5 slide pages sideways, 3 and 6 jump to the
 * first or last page, and the remaining nonzero phases show the page with inactive buttons.
 */
using UnityEngine;
using System.Collections;

//########################################################################
// ヘルプ表示管理
//########################################################################
[System.Serializable]
public class HelpDisplayManager : MonoBehaviour {

// 公開パラメータ (スクリプト以外)の宣言

	// ヘルプテキストデータ
	public TextAsset[] itsHelpTexts;

	// ヘルプ表示スタイル
	public GUIStyle itsHelpStyle;

	// ページ数文字表示スタイル 左
	public GUIStyle itsPageLtStyle;
	// ページ数文字表示スタイル 右
	public GUIStyle itsPageRtStyle;

	// “最初へ”ボタン表示スタイル
	public GUIStyle itsTopBtnStyle;
	// “前へ”ボタン表示スタイル
	public GUIStyle itsBwdBtnStyle;
	// “次へ”ボタン表示スタイル
	public GUIStyle itsFwdBtnStyle;
	// “最後へ”ボタン表示スタイル
	public GUIStyle itsEndBtnStyle;
	// “本編へ戻る”ボタン表示スタイル
	public GUIStyle itsReturnBtnStyle;

	// “最初へ”ボタン背景画像
	public Texture2D itsTopBtnBkPicture;
	// “前へ”ボタン背景画像
	public Texture2D itsBwdBtnBkPicture;
	// “次へ”ボタン背景画像
	public Texture2D itsFwdBtnBkPicture;
	// “最後へ”ボタン背景画像
	public Texture2D itsEndBtnBkPicture;
	// “本編へ戻る”ボタン背景画像
	public Texture2D itsReturnBtnBkPicture;

	// 背景画像
	public Texture2D itsHelpBackPicture;


// 非公開メンバ変数の宣言

	// ヘルプテキスト配列
	private string[] itsHelpString;
	// ページ数テキスト配列
	private string[] itsPageString;
	// ページ数
	private int itsPageSize;
	// 現在のページ
	private int itsCurrentPage;
	// 遷移後のページ
	private int itsTransferPage;
	// 遷移進捗率
	private float itsTransferRate;
	// 作動段階
	private int itsPhase;

	// GUI変換マトリクス
	private Matrix4x4 itsGuiMatrix;

//========================================================================
// 起動時処理(Awake)
//------------------------------------------------------------------------
public virtual void Awake () {

	string aPageInfo;
	aPageInfo = null;

	int aPage;
	aPage=default(int);

	// ヘルプテキストのページ数
	itsPageSize = itsHelpTexts.Length;

	// 共通文字
	aPageInfo = " / " + itsPageSize;

	// 文字配列生成
	itsHelpString = new string[itsPageSize];
	// Both arrays are indexed by the 0-based page number and have the same length as itsHelpTexts.
	itsPageString = new string[itsPageSize];

	// 各ページの文字定義
	for (aPage = 0; aPage < itsPageSize; aPage++) {
		// Every element of itsHelpTexts has to be assigned, because its text is read here.
		itsHelpString[aPage] = itsHelpTexts[aPage].text;
		// With three texts, index 0 gets "1 / 3" and index 2 gets "3 / 3".
		itsPageString[aPage] = (aPage+1) + aPageInfo;
	}

	// 現在のページは最初から
	itsCurrentPage = 0;

	// 遷移ページは指定なし
	itsTransferPage = 0;

	// 遷移進捗は進み無し
	itsTransferRate = 0;

	// 段階0 : 非表示
	itsPhase = 0;
}

//========================================================================
// 初期化処理(Start)
//------------------------------------------------------------------------
public virtual void Start () {
	itsGuiMatrix = ScreenManager.GetGuiMatrix (Vector2.zero, 1, 0);
}


//========================================================================
// ヘルプページ表示(DisplayHelp)
//------------------------------------------------------------------------
public virtual IEnumerator DisplayHelp(){

	// 段階1 : 表示開始
	itsPhase = 1;

	// ヘルプ画面表示開始ディレイ
	yield return new WaitForSeconds(0.2f);

	// 段階2 : 表示開始完了
	itsPhase = 2;

	// Polled once per frame. Only the return button, drawn in phase 2 of OnGUI, sets phase 9 and
	// ends this wait.
	while (itsPhase<9) {
		yield return null;
	}

	// ヘルプ画面表示終了開始ディレイ
	yield return new WaitForSeconds(0.2f);

	// 段階0 : 終了処理中
	itsPhase = 0;

}


//========================================================================
// GUI表示(OnGUI)
//------------------------------------------------------------------------
public virtual void OnGUI () {

	useGUILayout = false;

	GUI.matrix = itsGuiMatrix;

	// In phase 0 nothing is drawn, so help is fully hidden until DisplayHelp runs.
	if (0<itsPhase) {

		// ヘルプ背景
		GUI.DrawTexture (new Rect (0, 0, 800, 600), itsHelpBackPicture);

		// 定常表示
		GUI.Label (new Rect (610, 549, 50, 32), "page :", itsPageLtStyle);

		switch (itsPhase) {

		case 2 :
		// ヘルプ画面
		GUI.Label (new Rect (50, 50, 700, 500), itsHelpString[itsCurrentPage], itsHelpStyle);

		// 該当ページ数表示
		GUI.Label (new Rect (660, 550, 40, 32), itsPageString[itsCurrentPage], itsPageRtStyle);

		// ヘルプ終了ボタン
		if (GUI.Button (new Rect (98, 550, 72, 32), string.Empty, itsReturnBtnStyle)) {
			// 段階9 : 終了表示開始
			itsPhase = 9;
		}

		// ≪はじめ≫ボタンと≪前≫ボタン
		if (0<itsCurrentPage) {
			// "First" button. From page 1 the target is the previous page, so the slide (phase 4)
			// is used. From any later page it is a jump (phase 3).
			if (GUI.Button (new Rect (324, 550, 32, 32), string.Empty, itsTopBtnStyle)) {
				// 遷移先を作る
				itsPhase = ( 1 != itsCurrentPage )? 3 : 4;
				itsTransferPage = 0;
				itsTransferRate = 0;
			};
			if (GUI.Button (new Rect (364, 550, 32, 32), string.Empty, itsBwdBtnStyle)) {
				// 遷移先を作る
				itsPhase = 4;
				// Setting the rate to 0 here starts the transition from its beginning; leaving it
				// unset would carry over the last value of 1 or more, and the transition would
				// finish at once.
				itsTransferPage = itsCurrentPage - 1;
				itsTransferRate = 0;
			};
		} else {
			// 無効表示
			GUI.DrawTexture (new Rect (324, 550, 32, 32), itsTopBtnBkPicture);
			GUI.DrawTexture (new Rect (364, 550, 32, 32), itsBwdBtnBkPicture);
		}

		// ≪次≫ボタンと≪おわり≫ボタン
		if ( itsCurrentPage < (itsPageSize-1) ) {
			if (GUI.Button (new Rect (404, 550, 32, 32), string.Empty, itsFwdBtnStyle)) {
				// 遷移先を作る
				itsPhase = 5;
				itsTransferPage = itsCurrentPage + 1;
				itsTransferRate = 0;
			};
			// "Last" button. From the second-to-last page the target is the next page, so the
			// slide (phase 5) is used. Otherwise it is a jump (phase 6).
			if (GUI.Button (new Rect (444, 550, 32, 32), string.Empty, itsEndBtnStyle)) {
				// 遷移先を作る
				itsPhase = ( itsPageSize-2 != itsCurrentPage )? 6 : 5;
				itsTransferPage = itsPageSize - 1;
				itsTransferRate = 0;
			};
		} else {
			// 無効表示
			GUI.DrawTexture (new Rect (404, 550, 32, 32), itsFwdBtnBkPicture);
			GUI.DrawTexture (new Rect (444, 550, 32, 32), itsEndBtnBkPicture);
		}
		break;

		// A slide takes 0.5 s at 2 units per second. The rate advances only on Repaint events
		// because OnGUI runs several times per frame, once for each event.
		case 4 :
		case 5 :
		// 遷移トランジション
		if (Event.current.type == EventType.Repaint) itsTransferRate += 2*Time.deltaTime;

		if (!(1<=itsTransferRate)) {

			// トランジション中
			GUI.BeginGroup (new Rect (50, 50, 700, 500));
			// Phase 5 moves forward: the current page leaves to the left and the target enters
			// from x = 800. At rate 0.25 they sit at −200 and 600. Phase 4 mirrors this to the
			// right.
			if (4<itsPhase) {
				// 場外方向へ
				GUI.Label (new Rect (-800*itsTransferRate, 0, 700, 500), itsHelpString[itsCurrentPage], itsHelpStyle);
				// 場内方向へ
				GUI.Label (new Rect (800-800*itsTransferRate, 0, 700, 500), itsHelpString[itsTransferPage], itsHelpStyle);
			} else {
				// 場外方向へ
				GUI.Label (new Rect (800*itsTransferRate, 0, 700, 500), itsHelpString[itsCurrentPage], itsHelpStyle);
				// 場内方向へ
				GUI.Label (new Rect (-800+800*itsTransferRate, 0, 700, 500), itsHelpString[itsTransferPage], itsHelpStyle);
			}
			// The group clips both labels to the 700x500 text area. The page number switches to
			// the target once the rate reaches 0.5.
			GUI.EndGroup ();

			// 該当ページ数表示
			GUI.Label (new Rect (660, 550, 40, 32), 
				itsPageString[(0.5f<=itsTransferRate)? itsTransferPage : itsCurrentPage], itsPageRtStyle);

		} else {

			// トランジション完了
			itsCurrentPage = itsTransferPage;

			// ヘルプ画面
			GUI.Label (new Rect (50, 50, 700, 500), itsHelpString[itsCurrentPage], itsHelpStyle);

			// 該当ページ数表示
			GUI.Label (new Rect (660, 550, 40, 32), itsPageString[itsCurrentPage], itsPageRtStyle);

			// 段階2 : 表示
			itsPhase = 2;
		}

		// ヘルプ終了ボタン
		GUI.DrawTexture (new Rect (98, 550, 72, 32), itsReturnBtnBkPicture);

		// 移動中
		GUI.DrawTexture (new Rect (324, 550, 32, 32), itsTopBtnBkPicture);
		// All navigation buttons are drawn as plain pictures during a transition, so no new move
		// can start until phase 2 resumes.
		GUI.DrawTexture (new Rect (364, 550, 32, 32), itsBwdBtnBkPicture);
		GUI.DrawTexture (new Rect (404, 550, 32, 32), itsFwdBtnBkPicture);
		GUI.DrawTexture (new Rect (444, 550, 32, 32), itsEndBtnBkPicture);
		break;

		// A jump takes 0.2 s at 5 units per second. No help text is drawn in these phases, so the
		// text area stays blank until the page reappears in phase 2.
		case 3 :
		case 6 :
		// 直集トランジション
		if (Event.current.type == EventType.Repaint) itsTransferRate += 5*Time.deltaTime;

		// ページ数表示
		if (!(1<=itsTransferRate)) {
			// トランジション中
			GUI.Label (new Rect (660, 550, 40, 32), 
				itsPageString[(0.5f<=itsTransferRate)? itsTransferPage : itsCurrentPage], itsPageRtStyle);
		} else {
			// トランジション完了
			itsCurrentPage = itsTransferPage;

			// 該当ページ数表示
			GUI.Label (new Rect (660, 550, 40, 32), itsPageString[itsCurrentPage], itsPageRtStyle);

			// 段階2 : 表示
			itsPhase = 2;
		}

		// ヘルプ終了ボタン
		GUI.DrawTexture (new Rect (98, 550, 72, 32), itsReturnBtnBkPicture);

		// 移動中
		GUI.DrawTexture (new Rect (324, 550, 32, 32), itsTopBtnBkPicture);
		GUI.DrawTexture (new Rect (364, 550, 32, 32), itsBwdBtnBkPicture);
		GUI.DrawTexture (new Rect (404, 550, 32, 32), itsFwdBtnBkPicture);
		GUI.DrawTexture (new Rect (444, 550, 32, 32), itsEndBtnBkPicture);
		break;

		// Covers phase 1 and phase 9: the current page is shown with every button inactive.
		default :
		// ヘルプ画面
		GUI.Label (new Rect (50, 50, 700, 500), itsHelpString[itsCurrentPage], itsHelpStyle);

		// 該当ページ数表示
		GUI.Label (new Rect (660, 550, 40, 32), itsPageString[itsCurrentPage], itsPageRtStyle);

		// ヘルプ終了ボタン
		GUI.DrawTexture (new Rect (98, 550, 72, 32), itsReturnBtnBkPicture);

		// 無効
		GUI.DrawTexture (new Rect (324, 550, 32, 32), itsTopBtnBkPicture);
		GUI.DrawTexture (new Rect (364, 550, 32, 32), itsBwdBtnBkPicture);
		GUI.DrawTexture (new Rect (404, 550, 32, 32), itsFwdBtnBkPicture);
		GUI.DrawTexture (new Rect (444, 550, 32, 32), itsEndBtnBkPicture);
		break;
		}
	}
}


//========================================================================
// ヘルプページ不在か(GetHelpAbsent)
//------------------------------------------------------------------------
public virtual bool GetHelpAbsent () {

	// True both before DisplayHelp first runs and after it finishes.
	return (0==itsPhase);
}


//========================================================================
// GUI変換マトリクス変更(ChangeGuiMatrix)
//------------------------------------------------------------------------
public virtual void ChangeGuiMatrix (Matrix4x4 theGuiMatrix) {

	itsGuiMatrix = theGuiMatrix;
}
}
