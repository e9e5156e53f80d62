/*
 * Holds one named string setting; the name is fixed at construction and later value changes go
 * through the base class's SetValue.
 */
using CalvoMex.MVVM;

namespace CalvoMex.Data
{
    #region Settings

    public class Setting : BindableBase
    {
        private string _value;

        public string Name { get; }

        public string Value
        {
            get => _value;
            set => SetValue(ref _value, value);
        }

        public Setting(string name) => Name = name;

        public Setting(string name, string val)
        {
            Name = name;
            // Assigns the field directly, so an initial value skips SetValue.
            _value = val;
        }
    }

    #endregion
}
