// Stand-in for the Unity engine: Object, GameObject, Component, MonoBehaviour and the coroutine
// types. It runs the game's scripts; the scene and the frames are kept by EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name = "";
		internal bool itsDestroyed;

		public static implicit operator bool (Object theObject) => (object)theObject != null && !theObject.itsDestroyed;

		public static T Instantiate<T> (T theOriginal) where T : Object
		{
			// Any original that is not a GameObject reaches EngineHost as null; Unity clones
			// components and assets too.
			return (T)(Object)EngineHost.Instantiate(theOriginal as GameObject, null, null);
		}

		public static T Instantiate<T> (T theOriginal, Vector3 thePosition, Quaternion theRotation) where T : Object
		{
			return (T)(Object)EngineHost.Instantiate(theOriginal as GameObject, thePosition, theRotation);
		}

		// The object goes at the end of the frame, and its coroutines with it.
		public static void Destroy (Object theObject)
		{
			// A Component reaches EngineHost as null here, whereas Unity's Destroy removes just
			// that component.
			EngineHost.Destroy(theObject as GameObject);
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> itsComponents = new List<Component>();

		public GameObject (string theName)
		{
			name = theName;
			transform = AddComponent<Transform>();
		}

		public Transform transform { get; }

		public T AddComponent<T> () where T : Component, new()
		{
			T aComponent = new T();
			aComponent.gameObject = this;
			EngineHost.SetSerializerDefaults(aComponent);
			itsComponents.Add(aComponent);
			return aComponent;
		}

		public T GetComponent<T> ()
		{
			return itsComponents.OfType<T>().FirstOrDefault();
		}

		public Component GetComponent (Type theType)
		{
			return itsComponents.FirstOrDefault(theType.IsInstanceOfType);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		public T GetComponent<T> () => gameObject.GetComponent<T>();

		public Component GetComponent (Type theType) => gameObject.GetComponent(theType);

		public T[] GetComponentsInChildren<T> (bool theIncludeInactive)
		{
			// theIncludeInactive is ignored; in Unity, false leaves out inactive objects.
			return EngineHost.Hierarchy(transform).SelectMany(aTransform => aTransform.gameObject.itsComponents.OfType<T>()).ToArray();
		}

		public void SendMessage (string theMethodName, SendMessageOptions theOptions)
		{
			EngineHost.SendMessage(gameObject, theMethodName, null, theOptions);
		}

		public void SendMessage (string theMethodName, object theValue)
		{
			EngineHost.SendMessage(gameObject, theMethodName, theValue, SendMessageOptions.RequireReceiver);
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool itsStarted;

		public bool useGUILayout { get; set; } = true;

		public Coroutine StartCoroutine (IEnumerator theRoutine) => EngineHost.StartCoroutine(this, theRoutine);

		/// <summary>
		/// A null message throws here, while Unity logs it.
		/// </summary>
		public static void print (object theMessage) => EngineHost.Log(theMessage.ToString());
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float itsSeconds;

		public WaitForSeconds (float theSeconds) { itsSeconds = theSeconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour itsOwner;
		internal IEnumerator itsRoutine;
		internal object itsWait;
		internal float itsResumeTime;
		internal int itsSteppedFrame;
		internal bool itsDone;
	}
}
