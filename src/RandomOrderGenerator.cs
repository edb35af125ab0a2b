/*
 * Returns a random ordering of 0..theSize−1, built from the identity by swapping each position
 * with a random different position.
 */
using UnityEngine;

//########################################################################
// ランダム順序生成
//########################################################################
[System.Serializable]
public class RandomOrderGenerator : MonoBehaviour {

//========================================================================
// ランダムテーブルの生成 (スタティックメソッド)
//------------------------------------------------------------------------
public static int[] GenerateTable (int theSize) {

	int[] aTable;
	aTable = null;

	int aOffset;
	aOffset=default(int);

	int aData;
	aData=default(int);

	int aCount;
	aCount=default(int);

	// テーブルのサイズを確保
	aTable = new int[theSize];

	// テーブルの初期化
	for (aCount=0; aCount<theSize; aCount++) {
		aTable[aCount]=aCount;
	}

	// Sizes of 2 or less come back in order.
	if (2<theSize) {

		// テーブル交換
		for (aCount=0; aCount<theSize; aCount++) {
			// 自分以外の位置
			aOffset=Random.Range( 0, theSize-1 );
			// Random.Range picks 0..theSize−2, and shifting values at or above the current index
			// skips that index. With theSize 4 and index 1, the picks 0, 1 and 2 become 0, 2 and
			// 3.
			if (aCount<=aOffset) aOffset++;
			// 表を交換
			aData = aTable[aCount];
			aTable[aCount] = aTable[aOffset];
			aTable[aOffset] = aData;
		}
	}

	// 生成後のテーブル
	return aTable;
}
}
