/*
 * Plays this object's AudioSource with a fade-in and a fade-out, using phases 0 (stopped), 1
 * (fading in), 2 (steady) and 3 (fading out). PlayAudio from phase 0 starts PlaySequence, which
 * plays the clip and each frame moves the volume rate toward 1 or 0 by speed × deltaTime.
 * StopAudio switches to the fade-out. When the rate reaches 0, the coroutine stops the source and
 * returns to phase 0. The source volume is always the base volume read in Start times the rate.
 */
using UnityEngine;
using System.Collections;

//########################################################################
// ループサウンド
//########################################################################
[System.Serializable]
public class LoopAudio : MonoBehaviour {

// 非公開メンバ変数の宣言

	// オーディオソース
	private AudioSource itsAudioSource;

	// 基本ボリューム
	private float itsBaseVolume;

	// ボリューム比率
	private float itsVolumeRate;
	// ボリューム率変化速度
	private float itsVolumeSpeed;

	// 音処理段階
	private int itsPhase;

	// 活動状態
	private bool isActive;

//========================================================================
// 初期化処理(Start)
//------------------------------------------------------------------------
public virtual void Start () {

	// Start has to run before PlayAudio, because the source and base volume are read here.
	itsAudioSource = GetComponent<AudioSource>();

	// 基本ボリューム
	itsBaseVolume = itsAudioSource.volume;

	// 段階0 : 初期
	itsPhase = 0;
}

//========================================================================
// サウンド再生開始(PlayAudio)
//------------------------------------------------------------------------
public virtual void PlayAudio (float theDelay) {

	// Calls made during phase 1 or 2 are ignored.
	switch (itsPhase) {

	case 0 :
		if (0<theDelay) {
			// 段階1 : フェードイン段階
			itsPhase = 1;

			// フェードイン用
			itsVolumeRate = 0;
			// With a delay of 2 s the speed is 0.5, so full volume comes after about 2 s.
			itsVolumeSpeed = 1/theDelay;
		} else {
			// 段階2 : ループ期間
			itsPhase = 2;

			// フェードイン非作動
			itsVolumeRate = 1;
		}

		// ボリューム設定
		itsAudioSource.volume = itsBaseVolume*itsVolumeRate;

		// シーケンス起動
		StartCoroutine( PlaySequence() );
		break;

	// A call during a fade-out reverses it from the current rate and reuses the running coroutine.
	case 3 :
		if (0<theDelay) {
			// 段階1 : フェードイン段階
			itsPhase = 1;

		// フェードイン用
			itsVolumeSpeed = 1/theDelay;
		} else {
			// 段階2 : ループ期間
			itsPhase = 2;

			// フェードイン非作動
			itsVolumeRate = 1;

			// ボリューム設定
			itsAudioSource.volume = itsBaseVolume*itsVolumeRate;
		}
		break;
	}
}

//========================================================================
// サウンド再生中断(StopAudio)
//------------------------------------------------------------------------
public virtual void StopAudio (float theDelay) {

	// Phase 0 and an ongoing fade-out ignore this call.
	switch (itsPhase) {

	case 1 :
	case 2 :
		// 段階3 : フェードアウト段階
		itsPhase = 3;

		if (0<theDelay) {
			// フォードアウト用
			itsVolumeSpeed = 1/theDelay;
		} else {
			// フェードアウト非作動
			itsVolumeRate = 0;
			// With the rate already at 0, the next coroutine step drops below 0 and stops the
			// sound on that frame.
			itsVolumeSpeed = 1;
		}
		break;
	}
}

//========================================================================
// BGM再生シーケンス(PlaySequence)
//------------------------------------------------------------------------
private IEnumerator PlaySequence () {

	// 音再生
	itsAudioSource.Play();

	isActive = true;
	while (isActive) {
		switch (itsPhase) {
		case 1 :
			// 基本位置で中断する時は経過が小さく済む
			itsVolumeRate += itsVolumeSpeed*Time.deltaTime;
			// Overshoot is clamped to 1, and the phase moves to steady.
			if (!(itsVolumeRate<=1)) {
				// ベリューム比率
				itsVolumeRate = 1;
				// 段階2 : ループ期間
				itsPhase = 2;
			}
			// ボリューム設定
			itsAudioSource.volume = itsBaseVolume*itsVolumeRate;
			break;

		case 3 :
			// フェードアウト
			itsVolumeRate -= itsVolumeSpeed*Time.deltaTime;

			// ボリューム比率
			if (!(0<=itsVolumeRate)) {
				// ベリューム比率
				itsVolumeRate = 0;
				// 活動抑止
				isActive = false;
			}
			// ボリューム設定
			itsAudioSource.volume = itsBaseVolume*itsVolumeRate;
			break;
		}

		// When the fade-out ends, the loop exits without yielding, so Stop runs in the same frame.
		if (isActive) {
			yield return null;
		}
	}

// 音停止
	itsAudioSource.Stop();

	// Returning to phase 0 lets a later PlayAudio start a new sequence.
	itsPhase = 0;
}
}
