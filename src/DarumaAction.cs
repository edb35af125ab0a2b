/*
 * Drives one piece sitting in a six-neighbour cell. The piece has a direction of 0–5, in 60°
 * steps, or -1 when out, and a visibility level. CellOut, valid only when the direction is 0,
 * takes the piece out and turns neighbours 0–2 right and neighbours 3–5 left; CellIn reverses
 * both, without animation. Animated turns set itsPhase to 3 or 4, which makes Update spin the
 * piece. AnimationSequence watches the angle and snaps to the exact direction, while SetBusy
 * brackets the animation on the owning cell.
 */
using UnityEngine;
using System.Collections;

public class DarumaAction : MonoBehaviour {
	public GameObject			itsShadowPlane;
	
	private Transform			itsTransform;
	private Renderer[]			itsRenderers;
	private Collider			itsCollider;
	private GameCellAction		itsOwner;
	private Transform			itsShadowTransform;
	private Renderer			itsShadowRenderer;
	private int					itsDirection;
	private int					itsAppearanceLevel;
	/// <summary>
	/// Defaults are set in Awake, so SetInitStatus must be called after Awake and before Start for
	/// its values to take effect.
	/// </summary>
	private int					itsInitDirection;
	private int					itsInitAppearanceLevel;
	/// <summary>
	/// 0 before Start, 1 idle, 3 spinning toward higher directions, 4 spinning toward lower ones.
	/// Every turn request is ignored unless the phase is 1.
	/// </summary>
	private int					itsPhase;
	
	public void Awake () {
		itsTransform = transform;
		
		// A piece with its own renderer toggles only that one; otherwise it toggles all child
		// renderers, including inactive ones. The shadow is created later in Start and is toggled
		// separately.
		if (GetComponent(typeof(Renderer))) {
			itsRenderers = new Renderer[1];
			itsRenderers[0] = GetComponent(typeof(Renderer)) as Renderer;
		}
		else itsRenderers = GetComponentsInChildren<Renderer>(true);
		
		itsCollider = GetComponent(typeof(Collider)) as Collider;
		
		itsInitDirection = -1;
		itsInitAppearanceLevel = 0;
		itsPhase = 0;
	}
	
	public void Start () {
		itsOwner = itsTransform.parent.GetComponent(typeof(GameCellAction)) as GameCellAction;
		itsTransform.localPosition = Vector3.forward * 100;
		itsTransform.localRotation = Quaternion.identity;
		itsShadowTransform = (Instantiate(itsShadowPlane, itsTransform.position, Quaternion.identity) as GameObject).transform;
		itsShadowTransform.parent = itsTransform;
		PlaceShadow();
		itsShadowRenderer = itsShadowTransform.GetComponent(typeof(Renderer)) as Renderer;
		// Reset to out and hidden so that the following calls see a change and apply the initial
		// values.
		itsDirection = -1;
		itsAppearanceLevel = 0;
		itsPhase = 1;
		SetDirection(itsInitDirection, false);
		SetAppearanceLevel(itsInitAppearanceLevel);
	}
	
	public void Update () {
		if (2 < itsPhase) {
			// Phase 3 spins at -360°/s, matching SetRotation's -60° per step. The shadow is
			// re-placed each frame because it is a child and would otherwise rotate with the
			// piece.
			itsTransform.Rotate(Vector3.forward * ((3 >= itsPhase) ? -360 : 360) * Time.deltaTime);
			PlaceShadow();
		}
	}
	
	public void OnMouseDown () {
		if (CellOut(true)) itsOwner.HistoryStep();
	}
	
	public bool CellOut (bool theAnimationMode) {
		GameCellAction theOpponent = null;
		bool theResult = default(bool);
		theResult = false;
		// Only a piece that is idle and facing direction 0 can leave.
		if (itsPhase == 1 && itsDirection == 0) {
			SetDirection(-1, theAnimationMode);
			
			theOpponent = itsOwner.RefNeighbor(0);
			if (theOpponent) theOpponent.RefDarumaAction().TurnRight(theAnimationMode);
			theOpponent = itsOwner.RefNeighbor(1);
			if (theOpponent) theOpponent.RefDarumaAction().TurnRight(theAnimationMode);
			theOpponent = itsOwner.RefNeighbor(2);
			if (theOpponent) theOpponent.RefDarumaAction().TurnRight(theAnimationMode);
			theOpponent = itsOwner.RefNeighbor(3);
			if (theOpponent) theOpponent.RefDarumaAction().TurnLeft(theAnimationMode);
			theOpponent = itsOwner.RefNeighbor(4);
			if (theOpponent) theOpponent.RefDarumaAction().TurnLeft(theAnimationMode);
			theOpponent = itsOwner.RefNeighbor(5);
			if (theOpponent) theOpponent.RefDarumaAction().TurnLeft(theAnimationMode);
			
			if (theAnimationMode) itsOwner.DarumaEffect();
			
			theResult = true;
		}
		return theResult;
	}
	
	public bool CellIn () {
		GameCellAction theOpponent = null;
		bool theResult = default(bool);
		theResult = false;
		if (itsPhase == 1 && itsDirection == -1) {
			SetDirection(0, false);
			
			theOpponent = itsOwner.RefNeighbor(0);
			if (theOpponent) theOpponent.RefDarumaAction().TurnLeft(false);
			theOpponent = itsOwner.RefNeighbor(1);
			if (theOpponent) theOpponent.RefDarumaAction().TurnLeft(false);
			theOpponent = itsOwner.RefNeighbor(2);
			if (theOpponent) theOpponent.RefDarumaAction().TurnLeft(false);
			theOpponent = itsOwner.RefNeighbor(3);
			if (theOpponent) theOpponent.RefDarumaAction().TurnRight(false);
			theOpponent = itsOwner.RefNeighbor(4);
			if (theOpponent) theOpponent.RefDarumaAction().TurnRight(false);
			theOpponent = itsOwner.RefNeighbor(5);
			if (theOpponent) theOpponent.RefDarumaAction().TurnRight(false);
			
			theResult = true;
		}
		return theResult;
	}
	
	public void SetDirection (int theDirection, bool theAnimationMode) {
		if (itsPhase == 1 && theDirection != itsDirection) {
			if (theDirection < 0) {
				itsTransform.localPosition = Vector3.forward * 100;
				itsTransform.localRotation = Quaternion.identity;
				PlaceShadow();
				itsDirection = -1;
				if (theAnimationMode) {
					itsOwner.SetBusy(true);
					StartCoroutine(WaitingSequence());
				}
			}
			else {
				if (itsDirection < 0) {
					itsTransform.localPosition = Vector3.zero;
					itsTransform.localRotation = Quaternion.identity;
					PlaceShadow();
					itsDirection = 0;
				}
				
				if (theAnimationMode) {
					itsOwner.SetBusy(true);
					// When entering from out, the piece starts at direction 0. Targets 1 and 2
					// give (d+9)%6-3 values of 1 and 2 and spin with phase 3. Targets 3, 4 and 5
					// give -3, -2 and -1 and spin with phase 4.
					if (((theDirection - itsDirection + 9) % 6) - 3 > 0) itsPhase = 3;
					else itsPhase = 4;
					itsDirection = theDirection;
					StartCoroutine(AnimationSequence());
				}
				else {
					itsDirection = theDirection;
					SetRotation();
				}
			}
		}
	}
	
	private void SetRotation () {
		Vector3 theAngles = itsTransform.localEulerAngles;
		float theAngle = -60 * itsDirection;
		theAngles.z = theAngle;
		itsTransform.localEulerAngles = theAngles;
		PlaceShadow();
	}
	
	private void PlaceShadow () {
		// World offset, so the shadow keeps the same screen offset whatever the piece's rotation.
		itsShadowTransform.position = itsTransform.position + new Vector3(0.05f, -0.05f, 1);
		itsShadowTransform.localRotation = Quaternion.identity;
	}
	
	private IEnumerator WaitingSequence () {
		yield return new WaitForSeconds(0.2f);
		itsPhase = 1;
		itsOwner.SetBusy(false);
	}
	
	private IEnumerator AnimationSequence () {
		int theTargetRegion = default(int);
		int theCurrentRegion = default(int);
		// The region test reports an exact direction angle d as region d-1. A phase 3 spin
		// therefore stops on entering the new direction's region, and a phase 4 spin on entering
		// region direction-1.
		theTargetRegion = (3 >= itsPhase) ? itsDirection : ((itsDirection + 5) % 6);
		// At 360°/s this wait covers about 54° of the 60° step before the first check.
		yield return new WaitForSeconds(0.15f);
		
		while (2 < itsPhase) {
			// Maps the angle to a region: 0–59° gives 5, 60–119° gives 4, and 300–359° gives 0.
			// For example, 241° gives (11-4)%6 = 1.
			theCurrentRegion = (11 - Mathf.FloorToInt(Mathf.Repeat(itsTransform.localEulerAngles.z + 360, 360) / 60)) % 6;
			if (theCurrentRegion == theTargetRegion) {
				itsPhase = 1;
				SetRotation();
				itsOwner.SetBusy(false);
			}
			yield return null;
		}
	}
	
	public void TurnRight (bool theAnimationMode) {
		if (itsPhase == 1 && 0 <= itsDirection) {
			itsDirection = (itsDirection >= 5) ? 0 : itsDirection+1;
			if (theAnimationMode) {
				itsOwner.SetBusy(true);
				itsPhase = 3;
				StartCoroutine(AnimationSequence());
			}
			else SetRotation();
		}
	}
	
	public void TurnLeft (bool theAnimationMode) {
		if (itsPhase == 1 && 0 <= itsDirection) {
			itsDirection = (0 >= itsDirection) ? 5 : itsDirection-1;
			if (theAnimationMode) {
				itsOwner.SetBusy(true);
				itsPhase = 4;
				StartCoroutine(AnimationSequence());
			}
			else SetRotation();
		}
	}
	
	/// <summary>
	/// Level 0 hides the piece and disables its collider, 1 shows it without a collider, and 2
	/// shows it with the collider enabled.
	/// </summary>
	public void SetAppearanceLevel (int theLevel) {
		if (theLevel != itsAppearanceLevel) {
			switch (theLevel) {
			case 2:
				itsCollider.enabled = true;
				if (itsAppearanceLevel < 1) {
					RendererSwitch(true);
					itsShadowRenderer.enabled = true;
				}
				break;
				
			case 1:
				if (1 < itsAppearanceLevel) itsCollider.enabled = false;
				else {
					RendererSwitch(true);
					itsShadowRenderer.enabled = true;
				}
				break;
				
			case 0:
				RendererSwitch(false);
				itsShadowRenderer.enabled = false;
				if (1 < itsAppearanceLevel) itsCollider.enabled = false;
				break;
			}
			itsAppearanceLevel = theLevel;
		}
	}
	
	private void RendererSwitch (bool theValue) {
		foreach (Renderer theRenderer in itsRenderers) {
			theRenderer.enabled = theValue;
		}
	}
	
	public void SetInitStatus (int theDirection, int theAppearanceLevel) {
		itsInitDirection = theDirection;
		itsInitAppearanceLevel = theAppearanceLevel;
	}
	
	public int RefDirection () {
		return itsDirection;
	}
	
	public int RefAppearanceLevel () {
		return itsAppearanceLevel;
	}
}
