/*
 * Binding that reads strings one-way from the shared TranslationSource. The named constructor
 * turns a key such as Title into the indexer path [Title], so a culture change refreshes the bound
 * target.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;

namespace CalvoMex.Utilities
{
    public class LocalizationExtension : Binding
    {
        public LocalizationExtension(String name) : base($"[{name}]")
        {
            {
                Mode = BindingMode.OneWay;
                Source = CalvoMex.Utilities.TranslationSource.Instance;
            }
        }
        public LocalizationExtension()
        {
            {
                Mode = BindingMode.OneWay;
                Source = CalvoMex.Utilities.TranslationSource.Instance;
            }
        }
    }
}
