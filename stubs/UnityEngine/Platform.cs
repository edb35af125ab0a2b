// Stand-in for the Unity engine: time, input, screen, settings, application and screenshots.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// Fixed at one sixtieth of a second, so time is frames over sixty; Unity measures each
		/// real frame.
		/// </summary>
		public static float deltaTime => 1f / 60;

		public static float time => frameCount * deltaTime;

		public static int frameCount { get; internal set; }
	}

	public static class Input
	{
		public static bool GetKeyDown (string theName) => EngineHost.Keys.Contains(theName);

		public static bool GetButtonDown (string theName) => EngineHost.Buttons.Contains(theName);
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 800;

		public static int height { get; internal set; } = 600;
	}

	// Kept in PlayerPrefs.txt in the working directory, a line a key: read at first use, written on
	// each change.
	public static class PlayerPrefs
	{
		private const string itsFileName = "PlayerPrefs.txt";
		private static Dictionary<string, string> itsValues;

		private static Dictionary<string, string> Values => itsValues ??= File.Exists(itsFileName)
			? File.ReadAllLines(itsFileName).Select(aLine => aLine.Split('\t', 2)).ToDictionary(aPair => aPair[0], aPair => aPair[1])
			: new Dictionary<string, string>();

		public static int GetInt (string theKey, int theDefault)
		{
			return Values.TryGetValue(theKey, out string aText) && int.TryParse(aText, NumberStyles.Integer, CultureInfo.InvariantCulture, out int aValue) ? aValue : theDefault;
		}

		public static void SetInt (string theKey, int theValue) => SetString(theKey, theValue.ToString(CultureInfo.InvariantCulture));

		public static string GetString (string theKey, string theDefault) => Values.TryGetValue(theKey, out string aText) ? aText : theDefault;

		public static void SetString (string theKey, string theValue)
		{
			Values[theKey] = theValue;
			Save();
		}

		public static void DeleteAll ()
		{
			Values.Clear();
			Save();
		}

		private static void Save () => File.WriteAllLines(itsFileName, Values.Select(aPair => aPair.Key + "\t" + aPair.Value));
	}

	public static class Application
	{
		/// <summary>
		/// Always false; Unity gives true when run in the editor.
		/// </summary>
		public static bool isEditor => false;

		/// <summary>
		/// Only sets a flag; Unity's Quit closes the running player.
		/// </summary>
		public static void Quit () => EngineHost.HasQuit = true;
	}

	public static class ScreenCapture
	{
		// Writes a blank PNG of the window's size, creating its folder.
		public static void CaptureScreenshot (string thePath)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(thePath)));
			using (FileStream aFile = File.Create(thePath))
			{
				aFile.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
				byte[] aHeader = new byte[13];
				BigEndian(aHeader, 0, (uint)Screen.width);
				BigEndian(aHeader, 4, (uint)Screen.height);
				aHeader[8] = 8;
				aHeader[9] = 2;
				WriteChunk(aFile, "IHDR", aHeader);
				MemoryStream aPixels = new MemoryStream();
				using (ZLibStream aPacker = new ZLibStream(aPixels, CompressionLevel.Fastest, true))
				{
					aPacker.Write(new byte[(Screen.width * 3 + 1) * Screen.height]);
				}
				WriteChunk(aFile, "IDAT", aPixels.ToArray());
				WriteChunk(aFile, "IEND", new byte[0]);
			}
			EngineHost.Log("screenshot " + thePath);
		}

		private static void WriteChunk (Stream theStream, string theType, byte[] theData)
		{
			byte[] aChunk = new byte[theData.Length + 12];
			BigEndian(aChunk, 0, (uint)theData.Length);
			for (int i = 0; i < 4; i++) aChunk[4 + i] = (byte)theType[i];
			theData.CopyTo(aChunk, 8);
			uint aCrc = 0xFFFFFFFF;
			for (int i = 4; i < aChunk.Length - 4; i++)
			{
				aCrc ^= aChunk[i];
				for (int aBit = 0; aBit < 8; aBit++) aCrc = (aCrc & 1) != 0 ? (aCrc >> 1) ^ 0xEDB88320 : aCrc >> 1;
			}
			BigEndian(aChunk, aChunk.Length - 4, ~aCrc);
			theStream.Write(aChunk);
		}

		private static void BigEndian (byte[] theBuffer, int theOffset, uint theValue)
		{
			for (int i = 0; i < 4; i++) theBuffer[theOffset + i] = (byte)(theValue >> (24 - 8 * i));
		}
	}
}
