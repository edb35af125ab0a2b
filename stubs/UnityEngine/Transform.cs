// Stand-in for the Unity engine: Transform, the place of an object and its children. Scale is
// always one.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component
	{
		private Transform itsParent;
		internal readonly List<Transform> itsChildren = new List<Transform>();

		public Vector3 localPosition { get; set; }

		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Vector3 localEulerAngles
		{
			get => localRotation.eulerAngles;
			set => localRotation = Quaternion.Euler(value);
		}

		public Vector3 position
		{
			get => itsParent == null ? localPosition : itsParent.position + itsParent.rotation * localPosition;
			set => localPosition = itsParent == null ? value : Quaternion.Inverse(itsParent.rotation) * (value - itsParent.position);
		}

		public Quaternion rotation
		{
			get => itsParent == null ? localRotation : itsParent.rotation * localRotation;
			set => localRotation = itsParent == null ? value : Quaternion.Inverse(itsParent.rotation) * value;
		}

		// Setting the parent keeps the world position and rotation.
		public Transform parent
		{
			get => itsParent;
			set
			{
				Vector3 aPosition = position;
				Quaternion aRotation = rotation;
				SetParent(value);
				position = aPosition;
				rotation = aRotation;
			}
		}

		internal void SetParent (Transform theParent)
		{
			itsParent?.itsChildren.Remove(this);
			itsParent = theParent;
			itsParent?.itsChildren.Add(this);
		}

		public int childCount => itsChildren.Count;

		public Transform GetChild (int theIndex) => itsChildren[theIndex];

		/// <summary>
		/// Only direct children are matched, by exact name; Unity's Find also takes a
		/// slash-separated path to a deeper child.
		/// </summary>
		public Transform Find (string theName) => itsChildren.FirstOrDefault(aChild => aChild.gameObject.name == theName);

		public void Rotate (Vector3 theEulerAngles)
		{
			localRotation = localRotation * Quaternion.Euler(theEulerAngles);
		}
	}
}
