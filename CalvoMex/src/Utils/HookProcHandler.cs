/*
 * Windows hook callback signature, plus the HC_ACTION hook code, whose value is 0.
 */
using System;

namespace CalvoMex.Utils
{
    public enum HookProcCode
    {
        HC_ACTION = 0,
    }

    public delegate IntPtr HookProcHandler(int nCode, IntPtr wParam, IntPtr lParam);
}
