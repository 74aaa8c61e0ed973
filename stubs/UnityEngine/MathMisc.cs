// Stand-in for Unity's math types (not the real engine): Mathf (with real 2D Perlin noise) and UnityEngine.Random (seedable).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int v) { return Math.Abs(v); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Clamp(float value, float min, float max) { return value < min ? min : (value > max ? max : value); }
		public static int Clamp(int value, int min, int max) { return value < min ? min : (value > max ? max : value); }
		public static float Clamp01(float value) { return value < 0f ? 0f : (value > 1f ? 1f : value); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float MoveTowards(float current, float target, float maxDelta)
		{
			if (Math.Abs(target - current) <= maxDelta) return target;
			return current + Math.Sign(target - current) * maxDelta;
		}
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		/// <summary>Rounds to the nearest integer; halves go to the even one, as in Unity.</summary>
		public static int RoundToInt(float f) { return (int)Math.Round(f); }

		// Permutation table for Perlin noise: a fixed shuffle of 0..255, repeated once.
		static readonly int[] perm = MakePerm();

		static int[] MakePerm()
		{
			int[] p = new int[512];
			for (int i = 0; i < 256; i++) p[i] = i;
			uint s = 0x2545F491u;
			for (int i = 255; i > 0; i--)
			{
				s = s * 1664525u + 1013904223u;
				int j = (int)((s >> 8) % (uint)(i + 1));
				int t = p[i]; p[i] = p[j]; p[j] = t;
			}
			for (int i = 0; i < 256; i++) p[256 + i] = p[i];
			return p;
		}

		static double Fade(double t) { return t * t * t * (t * (t * 6 - 15) + 10); }

		// Diagonal gradients only: no gradient is parallel to an axis, so the noise also varies along y = 0 or x = 0.
		static double Grad(int hash, double x, double y)
		{
			return ((hash & 1) == 0 ? x : -x) + ((hash & 2) == 0 ? y : -y);
		}

		/// <summary>Real 2D gradient (Perlin) noise, smooth in x and y, in 0..1 (0.5 on the integer lattice).</summary>
		public static float PerlinNoise(float x, float y)
		{
			double fx = Math.Floor(x), fy = Math.Floor(y);
			int xi = (int)((long)fx & 255), yi = (int)((long)fy & 255);
			double dx = x - fx, dy = y - fy;
			double u = Fade(dx), v = Fade(dy);
			int a = perm[xi] + yi, b = perm[xi + 1] + yi;
			double n00 = Grad(perm[a], dx, dy), n10 = Grad(perm[b], dx - 1, dy);
			double n01 = Grad(perm[a + 1], dx, dy - 1), n11 = Grad(perm[b + 1], dx - 1, dy - 1);
			double nx0 = n00 + (n10 - n00) * u, nx1 = n01 + (n11 - n01) * u;
			double n = nx0 + (nx1 - nx0) * v;
			return Clamp01((float)(0.5 + 0.5 * n));
		}
	}

	/// <summary>UnityEngine.Random: one shared generator; InitState makes a run repeatable.</summary>
	public static class Random
	{
		static System.Random rng = new System.Random();

		public static void InitState(int seed) { rng = new System.Random(seed); }

		/// <summary>Uniform in 0..1, both ends included.</summary>
		public static float value { get { return rng.Next(0, (1 << 24) + 1) / (float)(1 << 24); } }

		/// <summary>Integer in min..max-1 (max excluded); min if max &lt;= min.</summary>
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return rng.Next(min, max);
		}

		/// <summary>Float in min..max, both ends included.</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }

		/// <summary>Uniform point inside the circle of radius 1.</summary>
		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					float x = (float)(rng.NextDouble() * 2 - 1), y = (float)(rng.NextDouble() * 2 - 1);
					if (x * x + y * y <= 1f) return new Vector2(x, y);
				}
			}
		}
	}
}
