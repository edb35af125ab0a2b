/*
 * Plain serializable data component holding one face's index, name, icon, object, colours,
 * background materials, comment and access values.
 */
using UnityEngine;

[System.Serializable]
public class DarumaFace : MonoBehaviour {
	public int					itsIndex;
	public string				itsName;
	public Texture2D			itsIcon;
	public int					itsDelegate;
	public GameObject			itsDarumaObject;
	public Color				itsFragmentColor;
	public Material[]			itsBackgroundPlaneMaterials;
	public string				itsComment;
	public Color				itsCommentColor;
	public int					itsAccessType;
	public int[]				itsAccessKey;
}
