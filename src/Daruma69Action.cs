/*
 * Turns two child hands to show the local time once per second while isActive is true. When
 * isActive is cleared, the hands are parked at 10:10 and the coroutine waits, checking each
 * second, for isActive to be set again.
 */
using UnityEngine;
using System.Collections;
using System;

public class Daruma69Action : MonoBehaviour {
	public bool						isActive;
	
	private Transform				itsHourHand;
	private Transform				itsMinuteHand;
	
	public void Awake () {
		Transform theTransform = null;
		theTransform = transform;
		
		itsHourHand = theTransform.Find("Daruma69B");
		itsMinuteHand = theTransform.Find("Daruma69C");
	}
	
	public IEnumerator Start () {
		System.DateTime theDate = default(System.DateTime);
		int theHour = default(int);
		int theMinute = default(int);
		int theSecond = default(int);
		while (true) {
			while (isActive) {
				theDate = System.DateTime.Now;
				theHour = theDate.Hour;
				theMinute = theDate.Minute;
				theSecond = theDate.Second;
				
				MoveHand(theHour, theMinute, theSecond);
				yield return new WaitForSeconds(1);
			}
			
			MoveHand(10, 10, 0);
			while (! isActive) yield return new WaitForSeconds(1);
		}
	}
	
	private void MoveHand (int theHour, int theMinute, int theSecond) {
		float theRotation = default(float);
		float theMinuteOnly = default(float);
		// At 3:30:00, the minute value is 30 and the hour value 3.5, giving an hour angle of -105°
		// and a minute angle of -180°. Hours from 12 to 23 add a full -360°, which leaves the hand
		// in the same place.
		theMinuteOnly = (theSecond / 60.0f) + theMinute;
		theRotation = (theMinuteOnly / 60.0f) + theHour;
		float theHourAngle = -360*theRotation/12;
		Vector3 theHourAngles = itsHourHand.localEulerAngles;
		theHourAngles.z = theHourAngle;
		itsHourHand.localEulerAngles = theHourAngles;
		
		float theMinuteAngle = -360*theMinuteOnly/60;
		Vector3 theMinuteAngles = itsMinuteHand.localEulerAngles;
		theMinuteAngles.z = theMinuteAngle;
		itsMinuteHand.localEulerAngles = theMinuteAngles;
	}
}
