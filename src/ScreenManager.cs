using UnityEngine;

//########################################################################
// 画面管理
//########################################################################
[System.Serializable]
public class ScreenManager : MonoBehaviour {

// 非公開メンバ変数の宣言

	// 画面の幅
	private int itsScreenWidth;
	// 画面の高さ
	private int itsScreenHeight;

//========================================================================
// 起動時処理(Awake)
//------------------------------------------------------------------------
public virtual void Awake () {
	// 画面の大きさ
	itsScreenWidth = Screen.width;
	itsScreenHeight = Screen.height;
}

//========================================================================
// 更新処理(Update)
//------------------------------------------------------------------------
public virtual void Update () {
	// The panels keep the matrix they were handed, so a new one is sent only when the window size
	// changes; every component of this object that has ChangeGuiMatrix takes it.
	if (itsScreenWidth!=Screen.width || itsScreenHeight!=Screen.height) {
		itsScreenWidth = Screen.width;
		itsScreenHeight = Screen.height;
		SendMessage ("ChangeGuiMatrix", GetGuiMatrix (Vector2.zero, 1, 0));
	}
}

//========================================================================
// GUI変換マトリクス生成 (スタティックメソッド)(GetGuiMatrix)
//------------------------------------------------------------------------
public static Matrix4x4 GetGuiMatrix (Vector2 thePosition, float theScale, float theAngle) {

	float aScale;
	aScale=default(float);

	Vector2 aOrigin;
	aOrigin=default(Vector2);

	// The 800x600 canvas keeps its shape: it is scaled to fit the window and centred in it.
	aScale = Mathf.Min (Screen.width/800f, Screen.height/600f);

	// thePosition is a point of the canvas as a fraction of its width and height, e.g. (0.5, 0.5)
	// is its centre; the GUI's origin is put there.
	aOrigin = new Vector2 ((Screen.width-800*aScale)/2 + thePosition.x*800*aScale,
		(Screen.height-600*aScale)/2 + thePosition.y*600*aScale);

	// 変換マトリクス
	return Matrix4x4.TRS (aOrigin, Quaternion.Euler (0, 0, theAngle), new Vector3 (aScale*theScale, aScale*theScale, 1));
}
}
