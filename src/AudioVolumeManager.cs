/*
 * Maps an integer volume position from 0 to 1000 onto the global AudioListener volume through an
 * exponential curve, so equal position steps give roughly equal loudness steps. Awake loads the
 * position from PlayerPrefs under itsPrefsKey, or uses itsDefaultPosition when the key is empty,
 * then clamps and applies it. SetVolumePosition clamps and applies later changes, and SavePrefs
 * writes the current position back only when it is called. LinearToPosition inverts the curve: a
 * linear 0.0905 gives log base 101 of 10.05, times 1000, which is 500.
 */
using UnityEngine;

//########################################################################
// サウンドボリューム管理 METHOD
//########################################################################
[System.Serializable]
public class AudioVolumeManager : MonoBehaviour {

// 公開パラメータ (スクリプト以外)の宣言

	// ボリューム待避用名称
	public string itsPrefsKey;
	// 待避データ不在時の初期位置
	public int itsDefaultPosition;

// 非公開メンバ変数の宣言

	// ボリューム位置
	private int itsCurrentPosition;

//========================================================================
// 起動時処理(Awake)
//------------------------------------------------------------------------
public virtual void Awake () {

	AudioVolumeManager thisScript;

	thisScript = this;

	// An empty key turns persistence off: the default is used here, and SavePrefs writes nothing.
	if (0<itsPrefsKey.Length) {
		// 待避データからの初期位置
		itsCurrentPosition = Mathf.Clamp( PlayerPrefs.GetInt(itsPrefsKey, itsDefaultPosition), 0, 1000 );
	} else {
		// 無弁位置
		itsCurrentPosition = Mathf.Clamp( itsDefaultPosition, 0, 1000 );
	}
	// ボリューム位置
	thisScript.SetAudioVolume ( itsCurrentPosition );
}

//========================================================================
// ボリューム位置指定(SetVolumePosition)
//------------------------------------------------------------------------
public virtual void SetVolumePosition ( int thePosition ) {

	AudioVolumeManager thisScript;

	thisScript = this;

	// Positions outside 0..1000 are pinned to the ends. SetAudioVolume then computes (101^(p/1000)
	// − 1)/100, so 1000 gives 1.0, 500 gives about 0.0905, and 0 gives 0.
	itsCurrentPosition = Mathf.Clamp( thePosition, 0, 1000 );

	// ボリューム位置
	thisScript.SetAudioVolume( itsCurrentPosition );
}

//========================================================================
// ボリューム位置計算(LinearToPosition)
//------------------------------------------------------------------------
public virtual int LinearToPosition ( float theLinearPosition ) {
	// 線形指定から対数変換
	return Mathf.RoundToInt( Mathf.Log(theLinearPosition*100+1, 101)*1000 );
}

//========================================================================
// 現在ボリューム位置参照(RefVolumePosition)
//------------------------------------------------------------------------
public virtual int RefVolumePosition () {

	return itsCurrentPosition;
}

//========================================================================
// 読み込み設定待避(SavePrefs)
//------------------------------------------------------------------------
public virtual void SavePrefs () {

	if (0<itsPrefsKey.Length) {
		// Only the clamped position is stored, so a value read back in Awake already lies within
		// range.
		PlayerPrefs.SetInt (itsPrefsKey,itsCurrentPosition);
	}
}

//========================================================================
// ボリューム位置設定(SetAudioVolume)
//------------------------------------------------------------------------
void SetAudioVolume ( int thePosition ) {

	// (101^X-1)/100
	AudioListener.volume = Mathf.Clamp01( ( Mathf.Pow( 101,thePosition*0.001f ) -1 )/100);
}
}
