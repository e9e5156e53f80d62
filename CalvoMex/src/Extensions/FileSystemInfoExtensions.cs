/*
 * Routes copy and move requests to the DirectoryInfo or FileInfo safe variants after appending the
 * item's own name to the destination folder, so the item lands inside that folder. A
 * FileSystemInfo of any other subtype matches no case, so nothing is done and the continuation is
 * never run.
 */
using System.IO;

namespace CalvoMex.Extensions
{
    public static class FileSystemInfoExtensions
    {
        public static void CopyIntoSafe ( this FileSystemInfo info, string path, System.Action continuation )
        {
            // For example, a file named a.txt with path /out becomes /out/a.txt.
            path = Path.Combine ( path, info.Name );

            switch ( info )
            {
                case DirectoryInfo directory:
                {
                    directory.CopyToSafe ( path, continuation );

                    break;
                }

                case FileInfo file:
                {
                    file.CopyToSafe ( path, continuation );

                    break;
                }
            }
        }

        public static void MoveIntoSafe ( this FileSystemInfo info, string path, System.Action continuation )
        {
            path = Path.Combine ( path, info.Name );

            switch ( info )
            {
                case DirectoryInfo directory:
                {
                    directory.MoveToSafe ( path, continuation );

                    break;
                }

                case FileInfo file:
                {
                    file.MoveToSafe ( path, continuation );

                    break;
                }
            }
        }

        public static void MoveIntoSafe ( this FileSystemInfo info, DirectoryInfo target, System.Action continuation )
        {
            // Uses the directory's full path as the destination folder for the string overload.
            info.MoveIntoSafe ( target.FullName, continuation );
        }
    }
}
