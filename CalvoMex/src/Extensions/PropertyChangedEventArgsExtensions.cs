/*
 * Tests whether a PropertyChanged event concerns given properties, treating a null or empty
 * PropertyName as a change to every property.
 */
using System.ComponentModel;
using System.Linq;

namespace CalvoMex.Extensions
{
    public static class PropertyChangedEventArgsExtensions
    {
        /// <summary>
        /// Passing no names also yields true, so HaveAnyChanged(e) matches any event.
        /// </summary>
        public static bool HaveAnyChanged(this PropertyChangedEventArgs e, params string[] propertyNames) =>
            propertyNames.Length == 0 || string.IsNullOrEmpty(e.PropertyName) || propertyNames.Any(e.PropertyName.Equals);

        public static bool HasChanged(this PropertyChangedEventArgs e, string propertyName) =>
            string.IsNullOrEmpty(e.PropertyName) || propertyName.Equals(e.PropertyName);
    }
}
