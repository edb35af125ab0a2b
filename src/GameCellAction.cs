/*
 * Links a hex board cell to the daruma placed on it: SetUp caches the owner, cell data and the six
 * neighbouring cells, MakeDaruma places or swaps the daruma instance, and the other methods pass
 * calls on to that daruma or to the owning controller. SetUp has to run before the calls that
 * reach the owner, and MakeDaruma before the calls that reach the daruma.
 */
using System;
using UnityEngine;

[Serializable]
public class GameCellAction : MonoBehaviour
{
	GameMasterController itsOwner;
	int itsOccurrenceId;
	int itsLayer;
	GameCellAction[] itsNeighbors;
	GameObject itsDarumaObject;
	DarumaAction itsDarumaAction;
	
	public virtual void SetUp(GameMasterController theOwner)
	{
		var cell = default(HexCoordinateCell);
		var nextCell = default(HexCoordinateCell);
		var direction = default(int);
		itsOwner = theOwner;
		// Slots are indexed by direction 0 to 5, and a slot stays null where the cell has no
		// neighbour in that direction.
		itsNeighbors = new GameCellAction[6];
		cell = GetComponent<HexCoordinateCell>();
		itsOccurrenceId = cell.RefOccurrenceId();
		itsLayer = cell.RefLayer();
		direction = 0;
		while (direction < 6)
		{
			nextCell = cell.RefNextCell(direction);
			if (nextCell)
			{
				itsNeighbors[direction] = nextCell.GetComponent<GameCellAction>();
			}
			else
			{
				itsNeighbors[direction] = null;
			}
			direction++;
		}
	}

	public virtual void MakeDaruma(GameObject theDaruma)
	{
		var direction = default(int);
		var appearanceLevel = default(int);
		// A replacement keeps the old daruma's direction and appearance level, and a first daruma
		// starts at -1 and 0.
		if (itsDarumaObject)
		{
			direction = itsDarumaAction.RefDirection();
			appearanceLevel = itsDarumaAction.RefAppearanceLevel();
			UnityEngine.Object.Destroy(itsDarumaObject);
		}
		else
		{
			direction = -1;
			appearanceLevel = 0;
		}
		itsDarumaObject = UnityEngine.Object.Instantiate<GameObject>(theDaruma, transform.position, Quaternion.identity);
		// Parenting to the cell makes the daruma move with the cell.
		itsDarumaObject.transform.parent = transform;
		itsDarumaAction = itsDarumaObject.GetComponent<DarumaAction>();
		itsDarumaAction.SetInitStatus(direction, appearanceLevel);
	}

	public virtual void SetDirection(int theDirection, bool theAnimationMode)
	{
		itsDarumaAction.SetDirection(theDirection, theAnimationMode);
	}

	public virtual int RefDirection()
	{
		return itsDarumaAction.RefDirection();
	}

	public virtual void SetAppearanceLevel(int theLevel)
	{
		itsDarumaAction.SetAppearanceLevel(theLevel);
	}

	public virtual bool CellOut()
	{
		var result = itsDarumaAction.CellOut(false);
		return result;
	}

	public virtual bool CellIn()
	{
		var result = itsDarumaAction.CellIn();
		return result;
	}

	public virtual void HistoryStep()
	{
		// Tells the owner which cell this is, using the occurrence id taken from the hex cell in
		// SetUp.
		itsOwner.HistoryStep(itsOccurrenceId);
	}

	public virtual void SetBusy(bool theStatus)
	{
		itsOwner.SetBusy(theStatus);
	}

	public virtual void DarumaEffect()
	{
		itsOwner.DarumaEffect(transform.position);
	}

	public virtual int RefLayer()
	{
		return itsLayer;
	}

	public virtual GameCellAction RefNeighbor(int theDirection)
	{
		return itsNeighbors[theDirection];
	}

	public virtual DarumaAction RefDarumaAction()
	{
		return itsDarumaAction;
	}
}
