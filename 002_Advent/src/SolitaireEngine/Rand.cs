using System;

namespace SolitaireEngine
{
    /// <summary>
    /// Small repeatable random generator (Marsaglia's xorshift128): the same seed gives the same
    /// numbers on every platform, so a seeded deal can be dealt again.
    /// </summary>
    public class Rand
    {
        /// <summary>
        /// Shared generator, seeded from the clock.
        /// </summary>
        public static Rand Instance = new Rand();

        uint x, y, z, w;

        public Rand() : this(Environment.TickCount)
        {
        }

        public Rand(int seed)
        {
            Reinitialise(seed);
        }

        public void Reinitialise(int seed)
        {
            x = (uint)seed * 1812433253u + 1u;
            y = 362436069u;
            z = 521288629u;
            w = 88675123u;
        }

        uint NextUInt()
        {
            uint t = x ^ (x << 11);
            x = y;
            y = z;
            z = w;
            w = w ^ (w >> 19) ^ t ^ (t >> 8);
            return w;
        }

        /// <summary>
        /// 0 .. int.MaxValue, never negative.
        /// </summary>
        public int Next()
        {
            return (int)(NextUInt() & 0x7FFFFFFFu);
        }

        /// <summary>
        /// In [0, 1).
        /// </summary>
        public double NextDouble()
        {
            return NextUInt() * (1.0 / 4294967296.0);
        }
    }
}
