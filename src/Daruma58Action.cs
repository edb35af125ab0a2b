/*
 * Lights the inside part while the object sits at z below 50. It switches the material to on after
 * a random 0.35–0.65 s delay once z reaches 50 or lower, and back to off when z climbs to 50 or
 * more.
 */
using UnityEngine;
using System.Collections;

public class Daruma58Action : MonoBehaviour {
	public Material itsMaterialOn;
	public Material itsMaterialOff;
	
	private Transform itsTransform;
	private Renderer itsInside;
	
	
	public void Awake () {
		itsTransform = transform;
		itsInside = itsTransform.Find("Daruma58C").GetComponent(typeof(Renderer)) as Renderer;
	}
	
	
	public IEnumerator Start () {
		itsInside.material = itsMaterialOff;
		yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));
		
		while (true) {
			while (50 < itsTransform.position.z) yield return new WaitForSeconds(0.1f);
			yield return new WaitForSeconds(Random.Range(0.35f, 0.65f));
			
			itsInside.material = itsMaterialOn;
			while (itsTransform.position.z < 50) yield return new WaitForSeconds(0.1f);
			
			itsInside.material = itsMaterialOff;
		}
	}
}
