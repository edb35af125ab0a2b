/*
 * Saves PNG screenshots named with a ScreenShot prefix on the desktop followed by the frame
 * number, such as ScreenShot1234.png. The static Capture call requests a number of frames. The
 * most recently awakened instance counts them down in LateUpdate and starts one coroutine per
 * frame, which waits for the end of the frame before saving.
 */
using UnityEngine;
using System.Collections;

//########################################################################
// スクリーン画像捕獲
//########################################################################
[System.Serializable]
public class ScreenCapture : MonoBehaviour {

// 非公開クラス変数の宣言
	// 活動管理
	[System.NonSerialized] 
	static ScreenCapture itsInstance;

	// 捕獲待ちで想定している待機フレーム総数
	[System.NonSerialized] 
	static int itsCaptureCount;

	// 画像の待避経路
	[System.NonSerialized] 
	static string itsCapturePath = string.Empty;

//========================================================================
// 起動時処理(Awake)
//------------------------------------------------------------------------
public virtual void Awake () {

	if (itsCapturePath==string.Empty) {
		itsCapturePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + "/ScreenShot";
	}
	// Only the last awakened instance counts down, so one capture runs per frame even with several
	// instances.
	itsInstance = this;
}

//========================================================================
// 最終更新(LateUpdate)
//------------------------------------------------------------------------
public virtual void LateUpdate () {
	if (itsInstance==this && 0<itsCaptureCount) {
		itsCaptureCount--;
		StartCoroutine(CaptureSequence());
	}
}

//========================================================================
// 捕獲シーケンス(CaptureSequence)
//------------------------------------------------------------------------
public virtual IEnumerator CaptureSequence () {
	
	// Waiting until the frame has finished rendering means the saved image contains the complete
	// frame.
	yield return new WaitForEndOfFrame();

	UnityEngine.ScreenCapture.CaptureScreenshot (itsCapturePath + Time.frameCount + ".png");
}

//========================================================================
// 捕獲フレーム指定 (スタティックメソッド)(Capture)
//------------------------------------------------------------------------
public static void Capture (int theFrames) {

	// Max keeps a larger pending count: with 5 frames pending, Capture(3) still leaves 5.
	itsCaptureCount = Mathf.Max (theFrames, itsCaptureCount);
}
}
