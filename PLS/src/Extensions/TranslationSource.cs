/*
 * Singleton source of localized strings for bindings. The indexer reads the resource table in the
 * current culture. Setting CurrentCulture raises PropertyChanged with an empty name, which WPF
 * treats as every property changing, indexer included, so all bound text is read again.
 */
using PLS.Properties;
using System.ComponentModel;
using System.Resources;
using System.Text;

namespace PLS.Extensions
{
    public class TranslationSource : INotifyPropertyChanged
    {
        private static readonly TranslationSource instance = new TranslationSource();

        public static TranslationSource Instance
        {
            get { return instance; }
        }

        private readonly ResourceManager resManager = strings.ResourceManager;

        public string this[string key]
        {
            get { return resManager.GetString(key, CurrentCulture); }
        }

        public string GetInvariant(string key)
        {
            return resManager.GetString(key, System.Globalization.CultureInfo.InvariantCulture);
        }

        public System.Globalization.CultureInfo CurrentCulture
        {
            get { return strings.Culture; }
            set
            {
                // Assigning the culture already in use raises no event, so bindings are not
                // refreshed for nothing.
                if (strings.Culture != value)
                {
                    strings.Culture = value;
                    var @event = PropertyChanged;
                    if (@event != null)
                        @event(this, new PropertyChangedEventArgs(string.Empty));
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
