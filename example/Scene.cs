// The example does Unity's part: it builds the scene that the game's scripts expect, as Unity would
// load it from the game's scene. Pictures, sounds and styles are blank placeholders named after
// the field they fill; materials are named so that the faces can be told apart.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Build puts together the GameMaster hierarchy plus the dolls, faces and cell template that hang
/// off its fields, and Open then loads the root. FillPlaceholders runs last in Build and only
/// reaches components under the root.
/// </summary>
public static class Scene
{
	// The GameMaster root with its children, not yet in the scene.
	public static GameObject Build ()
	{
		GameObject aMaster = new GameObject("GameMaster");
		// The root sits at z 10 and HexBase at local z -10, so HexBase is placed back at z 0.
		// GameConsole's Board counts a doll as shown only while its z is below the root's.
		aMaster.transform.localPosition = new Vector3(0, 0, 10);
		// This renderer and the one on BackgroundSubPlane are the two background planes.
		// GameConsole's Show prints their material names, the sub plane first.
		aMaster.AddComponent<Renderer>();
		aMaster.AddComponent<AudioSource>();
		GameMasterController aController = aMaster.AddComponent<GameMasterController>();
		HelpDisplayManager aHelp = aMaster.AddComponent<HelpDisplayManager>();
		AudioVolumeManager aVolume = aMaster.AddComponent<AudioVolumeManager>();
		aMaster.AddComponent<AudioVolumeController>();
		DarumaFaceManager aFaceManager = aMaster.AddComponent<DarumaFaceManager>();
		GuiBaseDisplay aBase = aMaster.AddComponent<GuiBaseDisplay>();
		aMaster.AddComponent<ScreenManager>();
		aMaster.AddComponent<ScreenCapture>();

		// The cell template has no parent, so Open never loads it and its components are not
		// woken. It reaches the game only as HexBase's itsCell.
		GameObject aCell = new GameObject("Cell");
		aCell.AddComponent<HexCoordinateCell>();
		aCell.AddComponent<GameCellAction>();
		Child(aMaster, "HexBase", new Vector3(0, 0, -10)).AddComponent<HexCoordinateBase>().itsCell = aCell;
		GameObject anEffect = Child(aMaster, "DarumaEffect", Vector3.zero);
		anEffect.AddComponent<ParticleSystem>();
		anEffect.AddComponent<AudioSource>().clip = new AudioClip { name = "DarumaEffect" };
		GameObject aVolumeEffect = Child(aMaster, "VolumeEffect", Vector3.zero);
		aVolumeEffect.AddComponent<LoopAudio>();
		aVolumeEffect.AddComponent<AudioSource>().clip = new AudioClip { name = "VolumeSample" };
		Child(aMaster, "BackgroundSubPlane", new Vector3(0, 0, 1)).AddComponent<Renderer>();

		aController.itsZoomBase = 6;
		aController.itsZoomRate = 0.75f;
		aController.itsClickSoundLevel = 0.5f;
		aController.itsClearSoundLevel = 1;
		aController.itsDeadendSoundLevel = 1;
		aHelp.itsHelpTexts = new[] { Text("HelpPage1.txt"), Text("HelpPage2.txt"), Text("HelpPage3.txt") };
		aVolume.itsPrefsKey = "AudioVolume";
		aVolume.itsDefaultPosition = 800;
		aBase.itsVersionText = Text("Version.txt");
		aFaceManager.itsBeepSoundLevel = 0.5f;
		aFaceManager.itsBellSoundLevel = 1;

		// One shadow object, outside the root, is shared by every doll.
		GameObject aShadow = new GameObject("Shadow");
		aShadow.AddComponent<Renderer>().material = new Material { name = "Shadow" };
		// The lantern and clock dolls are built before the faces because the faces hold them as
		// their dolls.
		GameObject aLantern = Doll("Daruma58", aShadow);
		Daruma58Action aLanternAction = aLantern.AddComponent<Daruma58Action>();
		aLanternAction.itsMaterialOn = new Material { name = "Lantern.on" };
		aLanternAction.itsMaterialOff = new Material { name = "Lantern.off" };
		// The shown part starts with the very instance stored as itsMaterialOff, so the lantern
		// starts in its off state.
		Child(aLantern, "Daruma58C", Vector3.zero).AddComponent<Renderer>().material = aLanternAction.itsMaterialOff;
		GameObject aClock = Doll("Daruma69", aShadow);
		aClock.AddComponent<Daruma69Action>().isActive = true;
		Child(aClock, "Daruma69B", Vector3.zero).AddComponent<Renderer>().material = new Material { name = "Clock.hour" };
		Child(aClock, "Daruma69C", Vector3.zero).AddComponent<Renderer>().material = new Material { name = "Clock.minute" };

		// The numbers after the colour become the face's itsAccessKey; a face given none gets an
		// empty array. Face 1 has no doll, so it gets no background materials of its own.
		aFaceManager.itsDarumaFaces = new[] {
			Face("標準", "Standard", 1, PlainDoll("Standard", aShadow), new Color(1, 0.3f, 0.2f, 1)),
			Face("暗号", "Code", 2, null, new Color(0, 0, 0, 0)),
			Face("灯籠", "Lantern", 1, aLantern, new Color(1, 0.8f, 0.3f, 1)),
			Face("時計", "Clock", 1, aClock, new Color(0.8f, 0.8f, 0.8f, 1)),
			Face("正月", "Season", 3, PlainDoll("Season", aShadow), new Color(1, 1, 1, 1), 101, 102, 103),
			Face("秘密", "Secret", 4, PlainDoll("Secret", aShadow), new Color(0.2f, 0.2f, 1, 1), 3141592),
			Face("隠し", "Hidden", 5, PlainDoll("Hidden", aShadow), new Color(0.2f, 1, 0.2f, 1), 2718),
			Face("未使用", "Unused", 0, PlainDoll("Unused", aShadow), new Color(1, 1, 1, 1))
		};
		// itsIndex is the face's position in this array: 0 for Standard through 7 for Unused.
		for (int i = 0; i < aFaceManager.itsDarumaFaces.Length; i++) aFaceManager.itsDarumaFaces[i].itsIndex = i;
		aFaceManager.itsDarumaFaces[1].itsComment = "「.」に続けて七桁の番号を打つと、隠れた顔が現れます。";
		aFaceManager.itsDarumaFaces[1].itsCommentColor = new Color(1, 1, 0.6f, 1);
		// The controller starts with face 0's doll, the Standard PlainDoll.
		aController.itsDaruma = aFaceManager.itsDarumaFaces[0].itsDarumaObject;

		// Only MonoBehaviours under the root, inactive ones included, are filled. Dolls and faces
		// are not children of the root, which is why Face sets each icon itself. Running this last
		// keeps the clips and texts set above.
		foreach (Component aComponent in aMaster.transform.GetComponentsInChildren<MonoBehaviour>(true)) FillPlaceholders(aComponent);
		return aMaster;
	}

	// Puts a main camera and the root into the scene, as Unity does when the scene opens.
	public static GameObject Open (GameObject theRoot)
	{
		// The camera is loaded before the root so that it is already in the scene when Load runs
		// the root's Awake methods.
		GameObject aCamera = new GameObject("Main Camera");
		aCamera.transform.localPosition = new Vector3(0, 0, -10);
		aCamera.AddComponent<Camera>();
		EngineHost.Load(aCamera);
		EngineHost.Load(theRoot);
		return theRoot;
	}

	private static GameObject Child (GameObject theParent, string theName, Vector3 theLocalPosition)
	{
		GameObject aChild = new GameObject(theName);
		aChild.transform.parent = theParent.transform;
		aChild.transform.localPosition = theLocalPosition;
		return aChild;
	}

	private static GameObject Doll (string theName, GameObject theShadow)
	{
		GameObject aDoll = new GameObject(theName);
		// Every doll gets a Collider because EngineHost sends OnMouseDown only to a target whose
		// Collider is enabled, and GameConsole's Board reads its enabled flag.
		aDoll.AddComponent<DarumaAction>().itsShadowPlane = theShadow;
		aDoll.AddComponent<Collider>();
		return aDoll;
	}

	private static GameObject PlainDoll (string theFace, GameObject theShadow)
	{
		GameObject aDoll = Doll(theFace + "Daruma", theShadow);
		// A plain doll carries its renderer itself, named after the face with ".doll". The lantern
		// and clock carry theirs on child objects.
		aDoll.AddComponent<Renderer>().material = new Material { name = theFace + ".doll" };
		return aDoll;
	}

	// A face with its own doll has its own background materials too; one without takes both from
	// its delegate, face 0.
	private static DarumaFace Face (string theName, string theTag, int theAccessType, GameObject theDoll, Color theFragmentColor, params int[] theKeys)
	{
		// Each face is a separate GameObject named after the face, outside the root.
		DarumaFace aFace = new GameObject(theName).AddComponent<DarumaFace>();
		aFace.itsName = theName;
		aFace.itsIcon = new Texture2D { name = theTag + ".itsIcon" };
		aFace.itsAccessType = theAccessType;
		aFace.itsAccessKey = theKeys;
		aFace.itsDarumaObject = theDoll;
		aFace.itsFragmentColor = theFragmentColor;
		// A null doll tests false, so a face without one is left with whatever background
		// materials AddComponent gave it.
		if (theDoll) aFace.itsBackgroundPlaneMaterials = new[] { new Material { name = theTag + ".sub" }, new Material { name = theTag + ".main" } };
		return aFace;
	}

	private static TextAsset Text (string theFileName)
	{
		// The text is read from a Texts folder next to the program's output; a missing file makes
		// File.ReadAllText throw. The asset is named after its file.
		return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Texts", theFileName))) { name = theFileName };
	}

	private static void FillPlaceholders (Component theComponent)
	{
		foreach (FieldInfo aField in theComponent.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			// An existing GUIStyle is renamed after its field, and GUI.Button records the style's
			// name, so a printed button shows that field's name. Textures and clips are created
			// only where the field is still null, so names set earlier stay.
			if (aField.FieldType == typeof(GUIStyle)) ((GUIStyle)aField.GetValue(theComponent)).name = aField.Name;
			else if (aField.FieldType == typeof(Texture2D) && aField.GetValue(theComponent) == null) aField.SetValue(theComponent, new Texture2D { name = aField.Name });
			else if (aField.FieldType == typeof(AudioClip) && aField.GetValue(theComponent) == null) aField.SetValue(theComponent, new AudioClip { name = aField.Name });
		}
	}
}
