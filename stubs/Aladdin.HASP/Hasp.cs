// Stand-in for the Aladdin.HASP dongle API (Hasp, HaspFile, HaspFileId, HaspStatus), with only the
// members that CalvoMex/src/DRM calls. It stands for a machine with no dongle attached: every
// login and every query answers HaspNotFound, the status the callers map to a missing key. It
// never reports, makes or reads a key.
namespace Aladdin.HASP
{
    public enum HaspStatus
    {
        StatusOk = 0,
        HASP_STATUS_OK = StatusOk,
        HaspNotFound,
        AlreadyLoggedOut
    }

    public enum HaspFileId
    {
        ReadWrite
    }

    public class Hasp
    {
        /// <summary>No dongle is attached, so no login succeeds.</summary>
        public HaspStatus Login(string vendorCode)
        {
            return HaspStatus.HaspNotFound;
        }

        public HaspStatus Logout()
        {
            return HaspStatus.AlreadyLoggedOut;
        }

        public HaspFile GetFile(HaspFileId fileId)
        {
            return new HaspFile();
        }

        /// <summary>No dongle is attached, so there is nothing to describe; info stays as given.</summary>
        public static HaspStatus GetInfo(string scope, string format, string vendorCode, ref string info)
        {
            return HaspStatus.HaspNotFound;
        }
    }

    /// <summary>A file in the dongle's memory; with no dongle every access fails.</summary>
    public class HaspFile
    {
        public HaspStatus FileSize(ref int size)
        {
            return HaspStatus.HaspNotFound;
        }

        public HaspStatus Read(byte[] buffer, int offset, int count)
        {
            return HaspStatus.HaspNotFound;
        }

        public HaspStatus Write(byte[] buffer, int offset, int count)
        {
            return HaspStatus.HaspNotFound;
        }
    }
}
