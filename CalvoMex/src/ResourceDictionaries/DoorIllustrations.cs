/*
 * Defines an empty resource dictionary type; its constructor adds no entries itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace CalvoMex.ResourceDictionaries
{
    public class DoorIllustrations : ResourceDictionary
    {
        public DoorIllustrations()
        {
        }
    }
}
