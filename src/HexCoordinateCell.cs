/*
 * Holds one board cell's data as filled in by HexCoordinateBase: its index, its map position, its
 * grid position, a ring number computed from that grid position, and its six neighbour links.
 * SetupCell has to run before the position, id and layer accessors, and SetNextCells has to run
 * before RefNextCell.
 */
using UnityEngine;

//########################################################################
// 六角形座標機構
//########################################################################
[System.Serializable]
public class HexCoordinateCell : MonoBehaviour {

// 非公開メンバ変数の宣言

	// 個別コード
	private int itsOccurrenceId;

	// 生成(テーブル)座標
	private Vector2 itsPositionXY;
	// 変換(実空間)座標
	private Vector2 itsPositionH;

	// 高さ分類
	private int itsLayer;

	// 接続モジュール
	private HexCoordinateCell[] itsNextCells;

//========================================================================
// 機構の座標セットアップ(SetupCell)
//------------------------------------------------------------------------
public virtual void SetupCell (
	int theOccurrenceId, Vector2 thePositionXY, Vector2 thePositionH) {

	int aAbsH;
	aAbsH=default(int);

	int aAbsV;
	aAbsV=default(int);

	itsOccurrenceId = theOccurrenceId;

	itsPositionXY = thePositionXY;
	itsPositionH = thePositionH;

	// Grid x moves in steps of 2 along a row, and y moves in steps of 1 between rows.
	aAbsH = (int)Mathf.Abs(itsPositionH.x);
	aAbsV = (int)Mathf.Abs(itsPositionH.y);

	// This is the ring distance from the centre cell. (4,0) gives 2, (3,1) gives 1+1 = 2, (1,1)
	// gives 0+1 = 1, and (−2,0) gives 1.
	itsLayer = ( Mathf.Max(aAbsH-aAbsV, 0)/2 ) + aAbsV;
}

//========================================================================
// 接続先セットアップ(SetNextCells)
//------------------------------------------------------------------------
public virtual void SetNextCells (HexCoordinateCell[] theNextCells) {

	itsNextCells = theNextCells;
}

//========================================================================
// 個別コード参照(RefOccurrenceId)
//------------------------------------------------------------------------
public virtual int RefOccurrenceId () {
	return itsOccurrenceId;
}
//========================================================================
// 接続先機構取得(RefNextCell)
//------------------------------------------------------------------------
public virtual HexCoordinateCell RefNextCell (int theDirection) {
	// The direction must be 0..5 in the order HexCoordinateBase uses. Edge cells return null for
	// directions that lead off the board.
	return itsNextCells[theDirection];
}

//========================================================================
// 生成座標参照(RefPositionX,RefPositionY)
//------------------------------------------------------------------------
public virtual int RefPositionX () {
	// Map coordinates are whole numbers held in a Vector2, so the cast returns them exactly.
	return (int)itsPositionXY.x;
}
public virtual int RefPositionY () {
	return (int)itsPositionXY.y;
}

//========================================================================
// 高さ分類参照(RefLayer)
//------------------------------------------------------------------------
public virtual int RefLayer () {
	return itsLayer;
}
}
