/*
 * Declares an empty resource dictionary type whose constructor adds no entries.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;


namespace CalvoMex.XAMLImages_SLAM.Database
{
    public class DatabaseImages : ResourceDictionary
    {
        public DatabaseImages()
        {
        }
    }
}
