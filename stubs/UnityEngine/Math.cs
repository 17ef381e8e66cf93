// Stands in for the Unity engine (not Unity's code): vectors, interpolation, random numbers
// and the frame's clock, only as far as the game's scripts and its start call them.
using System;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z){ this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		/// <summary>
		/// Only an exact zero length gives zero here, while Unity also gives zero for lengths below
		/// a small epsilon.
		/// </summary>
		public Vector3 normalized { get { float m = magnitude; return m > 0 ? this * (1 / m) : zero; } }

		public static Vector3 operator +(Vector3 a, Vector3 b){ return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b){ return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d){ return new Vector3(a.x * d, a.y * d, a.z * d); }

		public static float Distance(Vector3 a, Vector3 b){ return (a - b).magnitude; }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t){ return a + (b - a) * Mathf.Clamp01(t); }
		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta){
			Vector3 toTarget = target - current;
			float dist = toTarget.magnitude;
			return dist <= maxDistanceDelta ? target : current + toTarget * (maxDistanceDelta / dist);
		}

		public override string ToString(){ return FormattableString.Invariant($"({x:0.00}, {y:0.00}, {z:0.00})"); }
	}

	public static class Mathf {
		internal static float Clamp01(float t){ return Math.Clamp(t, 0f, 1f); }
		public static float Lerp(float a, float b, float t){ return a + (b - a) * Clamp01(t); }
		public static float LerpUnclamped(float a, float b, float t){ return a + (b - a) * t; }
		// The short way round.
		public static float LerpAngle(float a, float b, float t){
			float delta = ((b - a) % 360 + 360) % 360;
			if(delta > 180)
				delta -= 360;
			return a + delta * Clamp01(t);
		}
	}

	public static class Random {
		static readonly System.Random rng = new System.Random();
		// max included
		public static float Range(float min, float max){ return min + (max - min) * rng.Next(0x1000001) / 0x1000000; }
		// max excluded
		public static int Range(int min, int max){ return rng.Next(min, max); }
	}

	public static class Time {
		/// <summary>
		/// A fixed 0.02 seconds in this stub, unlike Unity, where deltaTime is the time the last
		/// frame took.
		/// </summary>
		public static float deltaTime { get { return 0.02f; } }
		internal static float time { get { return Engine.frame * deltaTime; } }
	}
}
