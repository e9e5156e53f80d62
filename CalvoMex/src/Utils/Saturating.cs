/*
 * Adds two 64-bit values and clamps the result to the long range. Wraparound is detected by
 * comparing the sum with augend: Add(long.MaxValue, 1) wraps negative, so it returns
 * long.MaxValue.
 */
namespace CalvoMex.Utils
{
    public static class Saturating
    {
        public static long Add(long augend, long addend)
        {
            long sum = augend + addend;

            if (addend < 0 && sum >= augend)
                return long.MinValue;

            if (addend > 0 && sum <= augend)
                return long.MaxValue;

            return sum;
        }
        
        public static void Add(ref long augend, long addend) => augend = Add(augend, addend);
    }
}
