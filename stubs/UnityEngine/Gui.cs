// Stand-in for the Unity engine: immediate-mode GUI. Nothing is drawn; each item is recorded for
// the frame with its window rect, after the matrix and the groups, so that the host can print it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ScaleMode { ScaleAndCrop }

	public enum EventType { Repaint }

	// The GUI event being handled. OnGUI is called once a frame here, always for the repaint.
	public class Event
	{
		public static readonly Event current = new Event();
		public EventType type = EventType.Repaint;
	}

	[Serializable]
	public class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState();
	}

	[Serializable]
	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIContent
	{
		public string text;
		public string tooltip;

		public GUIContent (string theText, string theTooltip) { text = theText; tooltip = theTooltip; }
	}

	// One thing drawn: a label (its text), a button (its style's name) or a picture (its texture's name).
	public sealed class GuiItem
	{
		public string Kind;
		public Rect Rect;
		public string Text;
		public GUIStyle Style;

		public override string ToString () => Kind + " \"" + Text + "\" " + Rect;
	}

	public static class GUI
	{
		private static readonly Stack<Vector2> itsGroups = new Stack<Vector2>();

		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static string tooltip { get; set; } = "";

		// Each OnGUI call starts with no group, the identity matrix and no tooltip.
		internal static void BeginCall ()
		{
			itsGroups.Clear();
			itsGroups.Push(Vector2.zero);
			matrix = Matrix4x4.identity;
			tooltip = "";
		}

		public static void BeginGroup (Rect theRect) => BeginGroup(theRect, (GUIContent)null);

		public static void BeginGroup (Rect theRect, string theText) => BeginGroup(theRect, new GUIContent(theText, ""));

		public static void BeginGroup (Rect theRect, GUIContent theContent)
		{
			if (theContent != null && theContent.tooltip != "" && HoldsPointer(ToWindow(theRect))) tooltip = theContent.tooltip;
			itsGroups.Push(new Vector2(itsGroups.Peek().x + theRect.x, itsGroups.Peek().y + theRect.y));
		}

		public static void EndGroup () => itsGroups.Pop();

		public static void Label (Rect theRect, string theText, GUIStyle theStyle) => Record("label", theRect, theText, theStyle);

		// True in the frame the pointer is clicked inside it.
		public static bool Button (Rect theRect, string theText, GUIStyle theStyle)
		{
			return HoldsPointer(Record("button", theRect, theStyle.name, theStyle).Rect) && EngineHost.Clicked;
		}

		// True in each frame the button is held inside it.
		public static bool RepeatButton (Rect theRect, string theText, GUIStyle theStyle)
		{
			return HoldsPointer(Record("button", theRect, theStyle.name, theStyle).Rect) && EngineHost.Held;
		}

		public static void DrawTexture (Rect theRect, Texture2D theTexture) => Record("picture", theRect, theTexture.name, null);

		public static void DrawTexture (Rect theRect, Texture2D theTexture, ScaleMode theScaleMode) => DrawTexture(theRect, theTexture);

		private static GuiItem Record (string theKind, Rect theRect, string theText, GUIStyle theStyle)
		{
			GuiItem anItem = new GuiItem { Kind = theKind, Rect = ToWindow(theRect), Text = theText, Style = theStyle };
			EngineHost.Items.Add(anItem);
			return anItem;
		}

		private static Rect ToWindow (Rect theRect)
		{
			Vector2 anOffset = itsGroups.Peek();
			float aLeft = theRect.x + anOffset.x, aTop = theRect.y + anOffset.y;
			Vector3[] aCorners = new[] {
				new Vector3(aLeft, aTop, 0), new Vector3(aLeft + theRect.width, aTop, 0),
				new Vector3(aLeft, aTop + theRect.height, 0), new Vector3(aLeft + theRect.width, aTop + theRect.height, 0)
			}.Select(matrix.MultiplyPoint3x4).ToArray();
			float aMinX = aCorners.Min(aCorner => aCorner.x), aMinY = aCorners.Min(aCorner => aCorner.y);
			return new Rect(aMinX, aMinY, aCorners.Max(aCorner => aCorner.x) - aMinX, aCorners.Max(aCorner => aCorner.y) - aMinY);
		}

		private static bool HoldsPointer (Rect theWindowRect)
		{
			Vector2 aPointer = EngineHost.Pointer;
			return theWindowRect.x <= aPointer.x && aPointer.x < theWindowRect.x + theWindowRect.width
				&& theWindowRect.y <= aPointer.y && aPointer.y < theWindowRect.y + theWindowRect.height;
		}
	}
}
