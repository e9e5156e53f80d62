using System.IO;

namespace CalvoMex.EZAnything.Communication.Messages
{
    /// <summary>
    /// Which part of a saved measurement a message marks.
    /// </summary>
    public enum SaveMeasurementIdentifier
    {
        END,
    }

    /// <summary>
    /// The message that tells a CAN device to save its measurement to a file.
    /// </summary>
    public class SaveMeasurementHolder
    {
        public SaveMeasurementIdentifier Identifier { get; }

        public string FilePath { get; }

        public SaveMeasurementHolder(SaveMeasurementIdentifier identifier, string filePath)
        {
            Identifier = identifier;
            FilePath = filePath;
        }

        /// <summary>
        /// A full path whose folder exists.
        /// </summary>
        public static bool FilePathValid(string path) =>
            !string.IsNullOrWhiteSpace(path) && path.IndexOfAny(Path.GetInvalidPathChars()) < 0 && Path.IsPathRooted(path)
            && Directory.Exists(Path.GetDirectoryName(path));
    }
}
