/*
 * Pairs each file copy, move or delete with a caller continuation and undoes the change through
 * Flow.Transact if that continuation throws. When the target directory is missing, CreateSafe
 * receives a retry of the same call, and DeleteSafe builds on MoveToSafe.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CalvoMex.Extensions
{
    public static class FileInfoExtensions
    {
        public static IEnumerable<DirectoryInfo> EnumerateParents ( this FileInfo file )
        {
            return file.Directory.EnumerateParents ().Prepend ( file.Directory );
        }

        public static void CopyToSafe ( this FileInfo file, string path, Action continuation )
        {
            var target = new FileInfo ( path );
            if ( target.Directory.Exists )
            {
                // CopyTo without overwrite throws if the destination exists; target is reassigned
                // so the rollback deletes the new copy.
                target = file.CopyTo ( path );

                Flow.Transact ( continuation, () => target.Delete () );
            }
            else
            {
                target.Directory.CreateSafe ( () => file.CopyToSafe ( path, continuation ) );
            }
        }

        public static void MoveToSafe ( this FileInfo file, string path, Action continuation )
        {
            // GetParent returns null for a root path, which is handled like an existing directory.
            var directory = Directory.GetParent ( path );

            if ( directory is null || directory.Exists )
            {
                var original = file.FullName;

                file.MoveTo ( path );

                Flow.Transact ( continuation, () => file.MoveTo ( original ) );
            }
            else
            {
                directory.CreateSafe ( () => file.MoveToSafe ( path, continuation ) );
            }
        }

        public static void DeleteSafe ( this FileInfo file, Action continuation )
        {
            // MoveTo repoints this FileInfo, so the later Delete removes the renamed file; if the
            // continuation throws, the file is moved back, the exception escapes and Delete is
            // skipped.
            file.MoveToSafe ( file.FullName + ".deleted", continuation );

            try
            {
                file.Delete ();
            }
            catch ( Exception ex )
            {
                Console.WriteLine ( ex );
            }
        }
    }
}
