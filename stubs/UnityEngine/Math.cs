// Stand-in for the Unity engine: the math types, plain math.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2 (float theX, float theY) { x = theX; y = theY; }

		public static Vector2 zero => new Vector2(0, 0);

		public static Vector2 Scale (Vector2 theA, Vector2 theB) => new Vector2(theA.x * theB.x, theA.y * theB.y);

		public static Vector2 operator * (Vector2 theVector, float theValue) => new Vector2(theVector.x * theValue, theVector.y * theValue);

		public static implicit operator Vector3 (Vector2 theVector) => new Vector3(theVector.x, theVector.y, 0);
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float theX, float theY, float theZ) { x = theX; y = theY; z = theZ; }

		public static Vector3 zero => new Vector3(0, 0, 0);

		public static Vector3 forward => new Vector3(0, 0, 1);

		public static Vector3 operator + (Vector3 theA, Vector3 theB) => new Vector3(theA.x + theB.x, theA.y + theB.y, theA.z + theB.z);

		public static Vector3 operator - (Vector3 theA, Vector3 theB) => new Vector3(theA.x - theB.x, theA.y - theB.y, theA.z - theB.z);

		public static Vector3 operator * (Vector3 theVector, float theValue) => new Vector3(theVector.x * theValue, theVector.y * theValue, theVector.z * theValue);

		internal static Vector3 Cross (Vector3 theA, Vector3 theB) => new Vector3(theA.y * theB.z - theA.z * theB.y, theA.z * theB.x - theA.x * theB.z, theA.x * theB.y - theA.y * theB.x);

		public override string ToString () => string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion (float theX, float theY, float theZ, float theW) { x = theX; y = theY; z = theZ; w = theW; }

		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		// Unity's order: about z first, then x, then y.
		public static Quaternion Euler (float theX, float theY, float theZ)
		{
			return Axis(0, 1, 0, theY) * Axis(1, 0, 0, theX) * Axis(0, 0, 1, theZ);
		}

		public static Quaternion Euler (Vector3 theAngles) => Euler(theAngles.x, theAngles.y, theAngles.z);

		private static Quaternion Axis (float theX, float theY, float theZ, float theDegrees)
		{
			float aHalf = theDegrees * Mathf.Deg2Rad / 2;
			float aSin = MathF.Sin(aHalf);
			return new Quaternion(theX * aSin, theY * aSin, theZ * aSin, MathF.Cos(aHalf));
		}

		// Each angle in 0..360, read back in the same order as Euler builds them.
		public Vector3 eulerAngles
		{
			get
			{
				float aAngleX = MathF.Asin(Math.Clamp(-2 * (y * z - w * x), -1, 1));
				float aAngleY = MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
				float aAngleZ = MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
				return new Vector3(Mathf.Repeat(aAngleX * Mathf.Rad2Deg, 360), Mathf.Repeat(aAngleY * Mathf.Rad2Deg, 360), Mathf.Repeat(aAngleZ * Mathf.Rad2Deg, 360));
			}
		}

		internal static Quaternion Inverse (Quaternion theRotation) => new Quaternion(-theRotation.x, -theRotation.y, -theRotation.z, theRotation.w);

		public static Quaternion operator * (Quaternion theA, Quaternion theB)
		{
			return new Quaternion(
				theA.w * theB.x + theA.x * theB.w + theA.y * theB.z - theA.z * theB.y,
				theA.w * theB.y - theA.x * theB.z + theA.y * theB.w + theA.z * theB.x,
				theA.w * theB.z + theA.x * theB.y - theA.y * theB.x + theA.z * theB.w,
				theA.w * theB.w - theA.x * theB.x - theA.y * theB.y - theA.z * theB.z);
		}

		public static Vector3 operator * (Quaternion theRotation, Vector3 thePoint)
		{
			Vector3 anAxis = new Vector3(theRotation.x, theRotation.y, theRotation.z);
			Vector3 aTwice = Vector3.Cross(anAxis, thePoint) * 2;
			return thePoint + aTwice * theRotation.w + Vector3.Cross(anAxis, aTwice);
		}
	}

	// The three upper rows; the last row is always 0 0 0 1.
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23;

		public static Matrix4x4 identity => new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1 };

		public static Matrix4x4 TRS (Vector3 thePosition, Quaternion theRotation, Vector3 theScale)
		{
			Vector3 anX = theRotation * new Vector3(theScale.x, 0, 0);
			Vector3 aY = theRotation * new Vector3(0, theScale.y, 0);
			Vector3 aZ = theRotation * new Vector3(0, 0, theScale.z);
			return new Matrix4x4 {
				m00 = anX.x, m01 = aY.x, m02 = aZ.x, m03 = thePosition.x,
				m10 = anX.y, m11 = aY.y, m12 = aZ.y, m13 = thePosition.y,
				m20 = anX.z, m21 = aY.z, m22 = aZ.z, m23 = thePosition.z };
		}

		public Vector3 MultiplyPoint3x4 (Vector3 thePoint)
		{
			return new Vector3(
				m00 * thePoint.x + m01 * thePoint.y + m02 * thePoint.z + m03,
				m10 * thePoint.x + m11 * thePoint.y + m12 * thePoint.z + m13,
				m20 * thePoint.x + m21 * thePoint.y + m22 * thePoint.z + m23);
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect (float theX, float theY, float theWidth, float theHeight) { x = theX; y = theY; width = theWidth; height = theHeight; }

		public override string ToString () => string.Format(CultureInfo.InvariantCulture, "({0:0.#}, {1:0.#}, {2:0.#}, {3:0.#})", x, y, width, height);
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color (float theR, float theG, float theB, float theA) { r = theR; g = theG; b = theB; a = theA; }

		public override string ToString () => string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.00}, {1:0.00}, {2:0.00}, {3:0.00})", r, g, b, a);
	}

	public static class Mathf
	{
		public const float Deg2Rad = MathF.PI / 180;
		public const float Rad2Deg = 180 / MathF.PI;

		public static float Abs (float theValue) => Math.Abs(theValue);

		public static int Max (int theA, int theB) => Math.Max(theA, theB);

		public static float Min (float theA, float theB) => Math.Min(theA, theB);

		public static int Clamp (int theValue, int theMin, int theMax) => Math.Clamp(theValue, theMin, theMax);

		public static float Clamp01 (float theValue) => Math.Clamp(theValue, 0, 1);

		public static float Pow (float theBase, float thePower) => MathF.Pow(theBase, thePower);

		public static float Log (float theValue, float theBase) => MathF.Log(theValue, theBase);

		public static int RoundToInt (float theValue) => (int)Math.Round(theValue);

		public static int FloorToInt (float theValue) => (int)Math.Floor(theValue);

		/// <summary>
		/// Unity's Repeat also clamps the result to 0..theLength; this stub does not.
		/// </summary>
		public static float Repeat (float theValue, float theLength) => theValue - MathF.Floor(theValue / theLength) * theLength;
	}

	public static class Random
	{
		/// <summary>
		/// Draws come from a System.Random with a fresh seed, so their sequences differ from
		/// Unity's generator.
		/// </summary>
		private static readonly System.Random itsGenerator = new System.Random();

		// The upper bound is excluded.
		public static int Range (int theMin, int theMax) => theMin < theMax ? itsGenerator.Next(theMin, theMax) : theMin;

		/// <summary>
		/// NextDouble stays below 1, so theMax is never returned. Unity's float Range can return
		/// its maximum.
		/// </summary>
		public static float Range (float theMin, float theMax) => theMin + (float)itsGenerator.NextDouble() * (theMax - theMin);
	}
}
