/*
 * Pairs a key with its screen name, both given to the constructor and settable afterwards.
 */
namespace PLS.ViewModels
{
    public class ComboBoxPairs
    {
        public string Key { get; set; }
        public string ScreenName { get; set; }

        public ComboBoxPairs(string _key, string _value)
        {
            Key = _key;
            ScreenName = _value;
        }
    }
}
