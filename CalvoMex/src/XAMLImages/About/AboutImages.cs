/*
 * Declares an empty resource dictionary type; its constructor adds nothing itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;


namespace CalvoMex.XAMLImages.About
{
    public class AboutImages : ResourceDictionary
    {
        public AboutImages()
        {
        }
    }
}
