using System.IO;
using CalvoMex.Extensions;

namespace CalvoMex.IO
{
    /// <summary>
    /// File system related utilities.
    /// </summary>
    public static class FileSystem
    {
        #region Methods

        /// <summary>
        /// Moves the source file system entry and ensures the original entry is not lost.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="destination">The destination.</param>
        /// <param name="action">The action.</param>
        public static void MoveSafe(string source, string destination, System.Action action)
        {
            // Directories and files go to different MoveToSafe overloads. Any path that is not an
            // existing directory, including a missing one, takes the file overload.
            if (Directory.Exists(source))
            {
                new DirectoryInfo(source).MoveToSafe(destination, action);
            }
            else
            {
                new FileInfo(source).MoveToSafe(destination, action);
            }
        }

        #endregion Methods
    }
}
