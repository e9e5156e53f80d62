/*
 * Declares the Win32 non-client hit-test message code and its result values as enums.
 */
namespace CalvoMex.Utils
{
    public enum Win32Messages
    {
        WM_NCHITTEST = 0x84
    }

    public enum WM_NCHITTEST_Results
    {
        HTERROR = (-2),
        HTTRANSPARENT = (-1),
        HTNOWHERE = 0,
        HTCLIENT = 1
    }
}
