/*
 * Builds a hexagonal board. MakeTable instantiates the itsCell prefab once for each cell as a
 * child of this object, places each cell on a triangular grid, and links each cell to up to six
 * neighbours. Cells are addressed in a square map of size (2n−1)×(2n−1). Row y holds columns
 * 0..n−1+y in the lower half and y−n+1..2n−2 in the upper half, so the hexagon is the square minus
 * two corner triangles. The returned GameObject array and the private cell array share one index,
 * which is also each cell's id.
 */
using UnityEngine;

//########################################################################
// 六角形座標基底
//########################################################################
[System.Serializable]
public class HexCoordinateBase : MonoBehaviour {

// 公開パラメータ (スクリプト以外)の宣言

	// (座標変換機構の)生成元を指定する
	public GameObject itsCell;

// 非公開メンバ変数の宣言

	// (座標変換機構の)生成配列
	private HexCoordinateCell[] itsCells;

	// 験の大きさ
	private int itsSize;

	// テーブルのサイズ
	private int itsTableSize;

//========================================================================
// テーブルの生成(MakeTable)
//------------------------------------------------------------------------
public virtual GameObject[] MakeTable (int theSize, float theGridSize) {

	int aSize;
	aSize=default(int);

	GameObject[] aTable;
	aTable = null;

	int[] aMap;
	aMap = null;

	HexCoordinateCell[] aNextCells;
	aNextCells = null;

	Vector2 aGridPitch;
	// X方向 : theGridSize * sin 30°
	// Y方向 : theGridSize * cos 30°
	aGridPitch=default(Vector2);

	Vector2 aGridPosition;
	// テーブルの座標
	aGridPosition=default(Vector2);

	int aTablePosition;
	aTablePosition=default(int);

	int aTag;
	aTag=default(int);

	int aX;
	aX=default(int);

	int aY;
	aY=default(int);

	int aTX;
	aTX=default(int);

	int aTY;
	aTY=default(int);

	// Sizes below 2 only print a message; nothing is created and null is returned.
	if (2<=theSize) {

		// 腫の大きさ
		itsSize = theSize;

		// 見えないマップの大きさ
		aSize = itsSize*2 - 1;

		// マップのサイズを確保
		aMap = new int[aSize*aSize];

		// A value of −1 marks map squares outside the hexagon. Neighbour lookup relies on it to
		// leave edge links null.
		for (aTag=0; aTag<aSize*aSize; aTag++) {
			aMap[aTag] = -1;
		}

		// Grid x steps are worth 0.5 and y steps 0.866 (about cos 30°). A row neighbour two x
		// units away and a diagonal neighbour at (1, 1) both end up one grid size apart.
		aGridPitch = new Vector2(0.500f, 0.866f)*theGridSize;

		// テーブルのサイズ
		itsTableSize = (itsSize*3-2)*(itsSize-1) + aSize;

		// テーブルのサイズを確保
		aTable = new GameObject[itsTableSize];
		itsCells = new HexCoordinateCell[itsTableSize];

		// 下側テーブル
		aTag = 0;

		// Lower half, including the middle row. Row y has n+y cells starting at x = 1−n−y; for n =
		// 2 these are x = −1, 1 and then −2, 0, 2.
		for (aTY=0; aTY<itsSize; aTY++) {
			aTX = 1-itsSize-aTY;
			for (aTablePosition=0; aTablePosition<itsSize 
					 + aTY; aTablePosition++)
			{
				// 座標配列値
				aGridPosition = new Vector2(aTX, aTY-(itsSize-1));

				// テーブル作成
				aTable[aTag] = GameObject.Instantiate( itsCell );
				//親を変更
				aTable[aTag].transform.parent = this.transform;
				//値を変更
				aTable[aTag].transform.localPosition = (Vector3)Vector2.Scale(
													 aGridPosition, aGridPitch);
				// 部材を確保
				itsCells[aTag] = aTable[aTag].GetComponent<HexCoordinateCell>();

				// 座標セット
				itsCells[aTag].SetupCell( aTag, 
					new Vector2(aTablePosition, aTY), aGridPosition );

				// マップ作成
				aMap[aTY*aSize + aTablePosition] = aTag++;

				// Cells in one row are two x units apart, which gives the half-offset layout
				// between rows.
				aTX = aTX + 2;
			}
		}
		// Upper half, mirroring the lower rows. For n = 2, row 2 starts at x = −1 and uses map
		// columns 1..2.
		for (aTY=itsSize; aTY<itsSize*2-1; aTY++) {
			aTX = 1-itsSize - (aSize-1-aTY);
			for (aTablePosition=aTY-itsSize+1; aTablePosition<aSize; 
					aTablePosition++)
			{
				// 座標配列値
				aGridPosition = new Vector2(aTX, aTY-(itsSize-1));

				// テーブル作成
				aTable[aTag] = GameObject.Instantiate( itsCell );
				//親を変更
				aTable[aTag].transform.parent = this.transform;
				//値を変更
				aTable[aTag].transform.localPosition = (Vector3)Vector2.Scale(
													 aGridPosition, aGridPitch);
				// 部材を確保
				itsCells[aTag] = aTable[aTag].GetComponent<HexCoordinateCell>();

				// 座標セット
				itsCells[aTag].SetupCell( aTag, 
					new Vector2(aTablePosition, aTY), aGridPosition );

				// マップ作成
				aMap[aTY*aSize + aTablePosition] = aTag++;

				aTX = aTX + 2;
			}
		}

		// 新しい座標配列の書き換え
		foreach (HexCoordinateCell thisSetup in itsCells) {
			// The neighbour offsets in map space are (x+1,y+1), (x+1,y), (x,y−1), (x−1,y−1),
			// (x−1,y) and (x,y+1). Direction d and direction (d+3) mod 6 are therefore opposite.
			if (thisSetup) {
				aX = thisSetup.RefPositionX();
				aY = thisSetup.RefPositionY();
				// 接続先(１番目：マップのX＋１方向＝テーブルのX＋１＋Y＋１方向)
				aNextCells = new HexCoordinateCell[6];

				// 使わない場合は不在
				aNextCells[0] = null;
				// The bounds checks keep each lookup inside the square. A −1 entry then leaves the
				// link null at the hexagon's edge.
				if (aX<aSize-1 && aY<aSize-1) {
					aTag = (aY+1)*aSize + (aX+1);
					if (0<=aMap[aTag]) aNextCells[0] = itsCells[aMap[aTag]];
				}
				// 接続先(２番目：マップのX＋１方向)
				aNextCells[1] = null;
				if (aX<aSize-1) {
					aTag = aY*aSize + (aX+1);
					if (0<=aMap[aTag]) aNextCells[1] = itsCells[aMap[aTag]];
				}
				// 接続先(３番目：マップのY－１方向)
				aNextCells[2] = null;
				if (0<aY) {
					aTag = (aY-1)*aSize + aX;
					if (0<=aMap[aTag]) aNextCells[2] = itsCells[aMap[aTag]];
				}
				// 接続先(４番目：マップのX－１方向＝テーブルのX－１＋Y－１方向)
				aNextCells[3] = null;
				if (0<aX && 0<aY) {
					aTag = (aY-1)*aSize + (aX-1);
					if (0<=aMap[aTag]) aNextCells[3] = itsCells[aMap[aTag]];
				}
				// 接続先(５番目：マップのX－１方向)
				aNextCells[4] = null;
				if (0<aX) {
					aTag = aY*aSize + (aX-1);
					if (0<=aMap[aTag]) aNextCells[4] = itsCells[aMap[aTag]];
				}
				// 接続先(６番目：マップのY＋１方向)
				aNextCells[5] = null;
				if (aY<aSize-1) {
					aTag = (aY+1)*aSize + aX;
					if (0<=aMap[aTag]) aNextCells[5] = itsCells[aMap[aTag]];
				}
				// Each cell receives its own new six-slot array.
				thisSetup.SetNextCells (aNextCells);
			}
		}

	} else {
		print("Illegal size " + theSize);
		aTable = null;
	}

	// テーブル配列
	return aTable;
}
}
