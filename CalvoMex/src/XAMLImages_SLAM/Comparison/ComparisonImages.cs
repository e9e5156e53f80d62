/*
 * Declares an empty resource dictionary type; its parameterless constructor adds no entries.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;


namespace CalvoMex.XAMLImages_SLAM.Comparison
{
    public class ComparisonImages : ResourceDictionary
    {
        public ComparisonImages()
        {
        }
    }
}
