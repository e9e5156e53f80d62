/*
 * Managed layout of the low-level keyboard hook record and its flag bits.
 */
using System;
using System.Windows.Forms;

namespace CalvoMex.Utils
{
    /// <summary>
    /// Field order and types follow the native record, so changing them breaks marshalling.
    /// </summary>
    public struct KBDLLHOOKSTRUCT
    {
        public Keys vkCode;
        public uint scanCode;
        public KBDLLHOOKSTRUCTFlags flags;
        public uint time;
        public UIntPtr dwExtraInfo;
    }

    [Flags]
    public enum KBDLLHOOKSTRUCTFlags : int
    {
        LLKHF_EXTENDED = 0x01,
        LLKHF_INJECTED = 0x10,
        LLKHF_ALTDOWN = 0x20,
        LLKHF_UP = 0x80,
    }
}
