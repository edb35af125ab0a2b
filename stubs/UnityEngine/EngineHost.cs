// Stand-in for the Unity engine: the scene and the frame loop. The host (the example, or a test)
// loads a root, gives the input for each frame and reads what was drawn and printed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		private const BindingFlags itsAnyMember = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		private static readonly List<Component> itsScene = new List<Component>();
		private static readonly List<Coroutine> itsCoroutines = new List<Coroutine>();
		private static readonly List<GameObject> itsDoomed = new List<GameObject>();
		private static readonly Dictionary<(Type, string), MethodInfo> itsMethods = new Dictionary<(Type, string), MethodInfo>();

		// Where sounds, particle bursts, screenshots and print go.
		public static TextWriter Output = Console.Out;

		// The input of the next frame, in window coordinates from the top left. The pointer stays
		// where it was; the rest lasts one frame.
		public static Vector2 Pointer = new Vector2(-1, -1);
		public static bool Clicked;
		public static bool Held;
		public static readonly HashSet<string> Keys = new HashSet<string>();
		public static readonly HashSet<string> Buttons = new HashSet<string>();
		public static GameObject MouseDownTarget;

		// What OnGUI drew in the last frame.
		public static readonly List<GuiItem> Items = new List<GuiItem>();

		public static bool HasQuit { get; internal set; }

		static EngineHost ()
		{
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		}

		// Empties the scene and starts time again, as a new run of the program would.
		public static void Reset ()
		{
			foreach (Component aComponent in itsScene) aComponent.itsDestroyed = true;
			itsScene.Clear();
			itsCoroutines.Clear();
			itsDoomed.Clear();
			Items.Clear();
			Time.frameCount = 0;
			Resize(800, 600);
			Pointer = new Vector2(-1, -1);
			HasQuit = false;
			AudioListener.volume = 1;
		}

		public static void Resize (int theWidth, int theHeight)
		{
			Screen.width = theWidth;
			Screen.height = theHeight;
		}

		// Puts a root and its hierarchy into the scene and wakes every component of it.
		public static void Load (GameObject theRoot)
		{
			List<Component> aComponents = Hierarchy(theRoot.transform).SelectMany(aTransform => aTransform.gameObject.itsComponents).ToList();
			itsScene.AddRange(aComponents);
			foreach (MonoBehaviour aBehaviour in aComponents.OfType<MonoBehaviour>()) Call(aBehaviour, "Awake");
		}

		public static void Frame ()
		{
			// OnMouseDown goes straight to MouseDownTarget, with no raycast from the pointer as in
			// Unity. Only the first Collider is checked, and it must be enabled.
			if (MouseDownTarget && MouseDownTarget.GetComponent<Collider>() is Collider aCollider && aCollider.enabled)
				SendMessage(MouseDownTarget, "OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
			foreach (MonoBehaviour aBehaviour in Behaviours().Where(aBehaviour => !aBehaviour.itsStarted))
			{
				aBehaviour.itsStarted = true;
				if (Call(aBehaviour, "Start") is IEnumerator aRoutine) StartCoroutine(aBehaviour, aRoutine);
			}
			foreach (MonoBehaviour aBehaviour in Behaviours()) Call(aBehaviour, "Update");
			foreach (Coroutine aCoroutine in itsCoroutines.ToList())
			{
				if (aCoroutine.itsSteppedFrame != Time.frameCount && Ready(aCoroutine)) Step(aCoroutine);
			}
			foreach (MonoBehaviour aBehaviour in Behaviours()) Call(aBehaviour, "LateUpdate");
			Items.Clear();
			foreach (MonoBehaviour aBehaviour in Behaviours())
			{
				GUI.BeginCall();
				Call(aBehaviour, "OnGUI");
			}
			foreach (Coroutine aCoroutine in itsCoroutines.ToList())
			{
				if (aCoroutine.itsWait is WaitForEndOfFrame && !aCoroutine.itsOwner.itsDestroyed) Step(aCoroutine);
			}
			foreach (GameObject aDoomed in itsDoomed)
			{
				aDoomed.transform.SetParent(null);
				foreach (Transform aTransform in Hierarchy(aDoomed.transform).ToList())
				{
					aTransform.gameObject.itsDestroyed = true;
					foreach (Component aComponent in aTransform.gameObject.itsComponents) aComponent.itsDestroyed = true;
				}
			}
			itsDoomed.Clear();
			itsScene.RemoveAll(aComponent => aComponent.itsDestroyed);
			itsCoroutines.RemoveAll(aCoroutine => aCoroutine.itsDone || aCoroutine.itsOwner.itsDestroyed);
			Clicked = Held = false;
			Keys.Clear();
			Buttons.Clear();
			MouseDownTarget = null;
			Time.frameCount++;
		}

		private static List<MonoBehaviour> Behaviours () => itsScene.OfType<MonoBehaviour>().Where(aBehaviour => !aBehaviour.itsDestroyed).ToList();

		private static object Call (MonoBehaviour theBehaviour, string theName)
		{
			if (theBehaviour.itsDestroyed) return null;
			if (!itsMethods.TryGetValue((theBehaviour.GetType(), theName), out MethodInfo aMethod))
			{
				aMethod = theBehaviour.GetType().GetMethod(theName, itsAnyMember, null, Type.EmptyTypes, null);
				itsMethods[(theBehaviour.GetType(), theName)] = aMethod;
			}
			// Only a method with no parameters is called here, so a Start, Update or OnGUI that
			// takes parameters is skipped.
			return aMethod?.Invoke(theBehaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		// Calls the method of that name, of any visibility, on each MonoBehaviour of the object.
		internal static void SendMessage (GameObject theTarget, string theName, object theValue, SendMessageOptions theOptions)
		{
			bool aReceived = false;
			foreach (MonoBehaviour aBehaviour in theTarget.itsComponents.OfType<MonoBehaviour>().ToList())
			{
				MethodInfo aMethod = aBehaviour.GetType().GetMethods(itsAnyMember).FirstOrDefault(aCandidate => aCandidate.Name == theName && aCandidate.GetParameters().Length <= 1);
				if (aMethod == null) continue;
				aReceived = true;
				aMethod.Invoke(aBehaviour, BindingFlags.DoNotWrapExceptions, null, aMethod.GetParameters().Length == 1 ? new[] { theValue } : null, null);
			}
			if (!aReceived && theOptions == SendMessageOptions.RequireReceiver) Log("SendMessage " + theName + " has no receiver!");
		}

		internal static Coroutine StartCoroutine (MonoBehaviour theOwner, IEnumerator theRoutine)
		{
			Coroutine aCoroutine = new Coroutine { itsOwner = theOwner, itsRoutine = theRoutine };
			itsCoroutines.Add(aCoroutine);
			Step(aCoroutine);
			return aCoroutine;
		}

		private static bool Ready (Coroutine theCoroutine)
		{
			if (theCoroutine.itsDone || theCoroutine.itsOwner.itsDestroyed) return false;
			switch (theCoroutine.itsWait)
			{
			case WaitForSeconds _: return theCoroutine.itsResumeTime <= Time.time;
			case Coroutine aNested: return aNested.itsDone;
			case WaitForEndOfFrame _: return false;
			default: return true;
			}
		}

		private static void Step (Coroutine theCoroutine)
		{
			theCoroutine.itsSteppedFrame = Time.frameCount;
			theCoroutine.itsWait = null;
			if (!theCoroutine.itsRoutine.MoveNext())
			{
				theCoroutine.itsDone = true;
				return;
			}
			theCoroutine.itsWait = theCoroutine.itsRoutine.Current;
			if (theCoroutine.itsWait is WaitForSeconds aWait) theCoroutine.itsResumeTime = Time.time + aWait.itsSeconds;
		}

		// Copies the hierarchy, each component field by field (references inside the hierarchy
		// point at the copy), puts the copy in the scene and wakes it at once.
		internal static GameObject Instantiate (GameObject theOriginal, Vector3? thePosition, Quaternion? theRotation)
		{
			Dictionary<Object, Object> aCopies = new Dictionary<Object, Object>();
			GameObject aCopy = Copy(theOriginal, aCopies);
			aCopy.name += "(Clone)";
			foreach (KeyValuePair<Object, Object> aPair in aCopies)
			{
				if (!(aPair.Key is Component) || aPair.Key is Transform) continue;
				for (Type aType = aPair.Key.GetType(); aType != typeof(Component) && aType != typeof(MonoBehaviour); aType = aType.BaseType)
				{
					foreach (FieldInfo aField in aType.GetFields(itsAnyMember | BindingFlags.DeclaredOnly))
					{
						object aValue = aField.GetValue(aPair.Key);
						// Every field, private ones included, is copied by reference, apart from
						// Objects inside the hierarchy. An array or serializable class is
						// therefore shared with the original. Unity copies only serialized fields
						// and duplicates their contents.
						aField.SetValue(aPair.Value, aValue is Object anObject && aCopies.TryGetValue(anObject, out Object aMapped) ? aMapped : aValue);
					}
				}
			}
			if (thePosition.HasValue) aCopy.transform.position = thePosition.Value;
			if (theRotation.HasValue) aCopy.transform.rotation = theRotation.Value;
			Load(aCopy);
			return aCopy;
		}

		private static GameObject Copy (GameObject theOriginal, Dictionary<Object, Object> theCopies)
		{
			GameObject aCopy = new GameObject(theOriginal.name);
			aCopy.transform.localPosition = theOriginal.transform.localPosition;
			aCopy.transform.localRotation = theOriginal.transform.localRotation;
			theCopies[theOriginal] = aCopy;
			theCopies[theOriginal.transform] = aCopy.transform;
			foreach (Component aComponent in theOriginal.itsComponents.Where(aComponent => !(aComponent is Transform)))
			{
				Component aNew = (Component)Activator.CreateInstance(aComponent.GetType());
				aNew.gameObject = aCopy;
				aCopy.itsComponents.Add(aNew);
				theCopies[aComponent] = aNew;
			}
			foreach (Transform aChild in theOriginal.transform.itsChildren) Copy(aChild.gameObject, theCopies).transform.SetParent(aCopy.transform);
			return aCopy;
		}

		/// <summary>
		/// Destruction waits for the end of the current Frame, and only whole GameObjects can be
		/// destroyed here. Unity's Destroy also accepts a single component.
		/// </summary>
		internal static void Destroy (GameObject theObject) => itsDoomed.Add(theObject);

		internal static IEnumerable<Transform> Hierarchy (Transform theRoot)
		{
			return new[] { theRoot }.Concat(theRoot.itsChildren.SelectMany(Hierarchy));
		}

		internal static T FindFirst<T> () => itsScene.OfType<T>().FirstOrDefault();

		// When a component is added: public strings "", public arrays empty, and public fields of
		// serializable classes that are not Objects a new instance, as Unity's serializer gives.
		internal static void SetSerializerDefaults (Component theComponent)
		{
			foreach (FieldInfo aField in theComponent.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (aField.GetValue(theComponent) != null) continue;
				Type aType = aField.FieldType;
				if (aType == typeof(string)) aField.SetValue(theComponent, "");
				else if (aType.IsArray) aField.SetValue(theComponent, Array.CreateInstance(aType.GetElementType(), 0));
				else if (aType.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(aType)) aField.SetValue(theComponent, Activator.CreateInstance(aType));
			}
		}

		internal static void Log (string theText) => Output.WriteLine(Time.time.ToString("0.00") + " " + theText);
	}
}
