// Stand-in for the Unity engine: UnityEngine.Random (seedable xorshift128 generator). Draws nothing; plays nothing.
using System;

namespace UnityEngine
{
	public sealed class Random
	{
		static int currentSeed;
		static uint s0, s1, s2, s3;

		static Random()
		{
			seed = Environment.TickCount;
		}

		public static int seed
		{
			get { return currentSeed; }
			set
			{
				currentSeed = value;
				s0 = (uint)value;
				s1 = s0 * 1812433253u + 1u;
				s2 = s1 * 1812433253u + 1u;
				s3 = s2 * 1812433253u + 1u;
			}
		}

		static uint Next()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1;
			s1 = s2;
			s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		// 0..1, both ends included.
		public static float value
		{
			get { return (Next() & 0x7FFFFF) / 8388607f; }
		}

		// min..max, both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min..max-1; min when max == min.
		public static int Range(int min, int max)
		{
			if (min < max)
				return (int)(min + Next() % (long)(max - (long)min));
			if (min > max)
				return (int)(min - Next() % (long)(min - (long)max));
			return min;
		}
	}
}
