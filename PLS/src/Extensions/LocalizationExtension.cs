/*
 * Binds a target one-way to TranslationSource's indexer, so a key such as Save becomes the path
 * [Save] and the text follows culture changes.
 */
using System;
using System.Windows.Data;

namespace PLS.Extensions
{
    public class LocalizationExtension : Binding
    {
        public LocalizationExtension(String name) : base("[" + name + "]")
        {
            Mode = BindingMode.OneWay;
            this.Source = TranslationSource.Instance;
        }

        public LocalizationExtension()
        {
            Mode = BindingMode.OneWay;
            this.Source = TranslationSource.Instance;
        }
    }
}
