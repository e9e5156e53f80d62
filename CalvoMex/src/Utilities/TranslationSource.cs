/*
 * Singleton that serves localized strings from the project's resource manager through an indexer.
 * It raises PropertyChanged whenever CurrentCulture is set to a different culture, so bindings on
 * the indexer read their values again.
 */
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Text;

namespace CalvoMex.Utilities
{
public class TranslationSource : INotifyPropertyChanged
{
    private static readonly TranslationSource instance = new TranslationSource();
    public static TranslationSource Instance { get { return instance; } }

    private readonly ResourceManager resManager = CalvoMex.Properties.strings.ResourceManager;
    private CultureInfo currentCulture;

    public string this[string key]
    {
        // An unknown key yields null, and a null culture falls back to the current UI culture.
        get { return this.resManager.GetString(key, this.currentCulture); }
    }

    public CultureInfo CurrentCulture
    {
        get { return this.currentCulture; }
        set
        {
            if (this.currentCulture != value)
            {
                this.currentCulture = value;
                var @event = this.PropertyChanged;
                if (@event != null) {
                    // An empty property name marks all properties as changed, the indexer
                    // included.
                    @event.Invoke(this, new PropertyChangedEventArgs(string.Empty));
                }

            }
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
}
}
