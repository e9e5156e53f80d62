/*
 * Extension helpers that create NotifyPropertyChangedProperty wrappers and set properties, either
 * by reflection using a name or by the usual compare, assign and raise pattern for backing fields.
 */
namespace CalvoMex.Utils
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    public static class PropertyExtensions
    {
        public static NotifyPropertyChangedProperty<TValue> GetProperty<TValue>(this INotifyPropertyChanged notifier, string propertyName)
        {
            return new NotifyPropertyChangedProperty<TValue>(notifier, propertyName);
        }

        public static NotifyPropertyChangedProperty<TValue> GetProperty<TValue>(this INotifyPropertyChanged notifier, Func<TValue> getter, [CallerMemberName] string propertyName = null)
        {
            return new NotifyPropertyChangedProperty<TValue>(notifier, getter, propertyName);
        }

        public static void SetProperty<TValue>(this INotifyPropertyChanged notifier, string propertyName, TValue value)
        {
            var type = notifier.GetType();
            // Uses the same lookup order as NotifyPropertyChangedProperty: a property typed TValue
            // first, then any property with that name.
            var property = type.GetProperty(propertyName, typeof(TValue)) ?? type.GetProperty(propertyName);

            property.SetValue(notifier, value);
        }

        /// <summary>
        /// Example: with field 3 and value 3, nothing happens; with value 4, the field becomes 4
        /// and PropertyChanged is raised with the caller's member name. A null handler still lets
        /// the field update.
        /// </summary>
        public static void SetProperty<TValue>(this INotifyPropertyChanged notifier, ref TValue field, PropertyChangedEventHandler handler, TValue value, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<TValue>.Default.Equals(field, value))
            {
                field = value;
                handler?.Invoke(notifier, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
