/*
 * Holds the constants GLOBAL_THREADID, set to zero, and StartButtonId as an IntPtr.
 */
using System;


namespace CalvoMex
{
    public class Win32Definitions
    {
        public const uint GLOBAL_THREADID = 0;

        public static readonly IntPtr StartButtonId = new IntPtr(49175);
    }
}
