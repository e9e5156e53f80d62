/*
 * Exposes one named property of an INotifyPropertyChanged object as a Property whose Changed event
 * fires when the object raises PropertyChanged for that name. The name is checked against the
 * object's type by reflection at construction. The value is read either through a supplied getter
 * or through reflection.
 */
namespace CalvoMex.Utils
{
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    public sealed class NotifyPropertyChangedProperty<TValue> : DelegatedProperty<TValue, PropertyChangedEventHandler>
    {
        private INotifyPropertyChanged Notifier { get; }

        private string PropertyName { get; }

        /// <summary>
        /// Looks first for a public property of that name typed TValue, then for any public
        /// property of that name; if neither exists, it throws ArgumentException.
        /// </summary>
        private static PropertyInfo VerifyProperty(INotifyPropertyChanged notifier, string propertyName)
        {
            var type = notifier.GetType();
            var property = type.GetProperty(propertyName, typeof(TValue)) ?? type.GetProperty(propertyName);

            if (property is null)
            {
                throw new ArgumentException("Property not found on notifier.", nameof(propertyName));
            }

            return property;
        }

        private static Func<TValue> VerifyGetter(INotifyPropertyChanged notifier, string propertyName)
        {
            var property = VerifyProperty(notifier, propertyName);
            // The cast runs on every read, so a property type that is incompatible with TValue
            // fails at read time, not here.
            return () => (TValue)property.GetValue(notifier);
        }

        /// <summary>
        /// propertyName defaults to the calling member, so calling this from inside a property's
        /// getter binds it to that property.
        /// </summary>
        public NotifyPropertyChangedProperty(INotifyPropertyChanged notifier, Func<TValue> getter, [CallerMemberName] string propertyName = null)
            : base(getter)
        {
            VerifyProperty(notifier, propertyName);
            this.Notifier = notifier;
            this.PropertyName = propertyName;
        }

        public NotifyPropertyChangedProperty(INotifyPropertyChanged notifier, string propertyName)
            : base(VerifyGetter(notifier, propertyName))
        {
            this.Notifier = notifier;
            this.PropertyName = propertyName;
        }

        protected override PropertyChangedEventHandler GetDelegate(Action handler)
        {
            return (sender, e) =>
            {
                // A null name, which signals that several properties changed, also triggers the
                // handler.
                if (e.PropertyName is null || e.PropertyName == this.PropertyName)
                {
                    handler();
                }
            };
        }

        protected override void AddDelegate(PropertyChangedEventHandler eventHandler)
        {
            this.Notifier.PropertyChanged += eventHandler;
        }

        protected override void RemoveDelegate(PropertyChangedEventHandler eventHandler)
        {
            this.Notifier.PropertyChanged -= eventHandler;
        }
    }
}
