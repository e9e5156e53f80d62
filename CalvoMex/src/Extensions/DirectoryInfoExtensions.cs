/*
 * Directory operations written in continuation-passing style. Each Safe method makes its change
 * and then passes the caller's continuation, along with a step that reverses the change, to
 * Flow.Transact. EnumerateParents walks the ancestors, and UsingCurrent switches the process-wide
 * current directory for the length of a call.
 */
using CalvoMex.Tasks;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CalvoMex.Extensions
{
    public static class DirectoryInfoExtensions
    {
        /// <summary>
        /// Yields the parent, then the grandparent and so on up to the root; the directory itself
        /// is not included.
        /// </summary>
        public static IEnumerable<DirectoryInfo> EnumerateParents(this DirectoryInfo directory)
        {
            while (directory.Parent != null)
            {
                var current = directory = directory.Parent;
                yield return current;
            }
        }

        /// <summary>
        /// Missing ancestors are created first, from the topmost missing one downward. With only a
        /// existing, creating a/b/c makes b, then c, then runs continuation; each created level is
        /// paired with its recursive delete.
        /// </summary>
        public static void CreateSafe(this DirectoryInfo directory, Action continuation)
        {
            if (directory.Exists)
            {
                continuation();
                return;
            }

            CreateSafe(directory.Parent, () =>
            {
                directory.Create();
                Flow.Transact(continuation, () => directory.Delete(true));
            });
        }

        public static void CopyTo(this DirectoryInfo directory, string path)
        {
            directory.CopyToSafe(path, Func.Nothing);
        }

        public static void CopyToSafe(this DirectoryInfo directory, string path, Action continuation)
        {
            // Each file-system entry becomes a continuation that calls CopyIntoSafe with the path,
            // and Aggregate folds these around the final continuation using Func.Apply.
            directory.EnumerateFileSystemInfos()
                .Select(info => Func.Continuation<string>(info.CopyIntoSafe, path))
                .Aggregate(continuation, Func.Apply)();
        }

        public static void MoveToSafe(this DirectoryInfo directory, string path, Action continuation)
        {
            // An existing target is rejected, so a move never merges into or replaces another
            // directory.
            if (Directory.Exists(path))
            {
                throw new IOException(string.Concat("Directory at \"", path, "\" already exists."));
            }

            // The original path is saved first because MoveTo updates this object to the new
            // location, and the reverse step needs the old one.
            var original = directory.FullName;
            directory.MoveTo(path);

            Flow.Transact(continuation, () => directory.MoveTo(original));
        }

        public static void DeleteSafe(this DirectoryInfo directory, Action continuation)
        {
            // A new DirectoryInfo reads the disk fresh rather than relying on the caller's cached
            // state.
            var info = new DirectoryInfo(directory.FullName);
            if (!info.Exists)
            {
                continuation();
                return;
            }

            // The directory is renamed to a sibling ending in .deleted. If that name is already
            // taken, the old backup is deleted safely first and then this deletion is retried.
            var backup = new DirectoryInfo(directory.FullName + ".deleted");
            if (backup.Exists)
            {
                DeleteSafe(backup, () => directory.DeleteSafe(continuation));
                return;
            }

            // The continuation runs while the directory sits at the backup path. Because MoveTo
            // updated info, the Delete that follows removes the backup, and its errors are only
            // written to the console.
            info.MoveToSafe(backup.FullName, continuation);

            try
            {
                info.Delete(true);
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }

            // Refresh makes the caller's object show the directory as gone.
            directory.Refresh();
        }

        /// <summary>
        /// Creates the directory if needed and makes it the current directory. The previous one is
        /// restored in finally, even when continuation throws; the change is process-wide, so other
        /// threads see it too.
        /// </summary>
        public static TResult UsingCurrent<TResult>(this DirectoryInfo directory, Func<TResult> continuation)
        {
            var current = Directory.GetCurrentDirectory();

            try
            {
                directory.Create();
                Directory.SetCurrentDirectory(directory.FullName);

                return continuation();
            }
            finally
            {
                Directory.SetCurrentDirectory(current);
            }
        }

        public static void UsingCurrent(this DirectoryInfo directory, Action continuation)
        {
            directory.UsingCurrent(continuation.Return());
        }
    }
}
