/*
 * Adds, removes and re-registers PropertyChanged handlers through PropertyChangedEventManager. A
 * handler can target all properties, one named property, or a property picked by a lambda. The
 * lambda overloads reduce the expression to a member name and then go through the string
 * overloads. The EnsureHandler variants pair a removal with an add on the same name.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace CalvoMex.Extensions
{
    public static class NotifyPropertyChangedExtensions
    {
        public static void AddHandler(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler) =>
            source.AddHandler(handler, propertyName: string.Empty);

        public static void AddHandler(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler, string propertyName) =>
            PropertyChangedEventManager.AddHandler(source, handler, propertyName);

        public static void AddHandler<TSource, TProperty>(this TSource source, EventHandler<PropertyChangedEventArgs> handler, Expression<Func<TSource, TProperty>> propertyPath)
            where TSource : INotifyPropertyChanged
        {
            // Only the outermost member is used, so x => x.A.B registers for "B". A body that is
            // not a direct member access throws, such as a method call or the conversion added
            // when a value-type property is read as object.
            if (!(propertyPath.Body is MemberExpression body))
            {
                throw new ArgumentException($"{nameof(propertyPath)} body does not return the value of a property.");
            }

            source.AddHandler(handler, body.Member.Name);
        }

        public static void RemoveHandler(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler) =>
            source.RemoveHandler(handler, propertyName: string.Empty);

        public static void RemoveHandler(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler, string propertyName) =>
            PropertyChangedEventManager.RemoveHandler(source, handler, propertyName);

        public static void RemoveHandler<TSource, TProperty>(this TSource source, EventHandler<PropertyChangedEventArgs> handler, Expression<Func<TSource, TProperty>> propertyPath)
            where TSource : INotifyPropertyChanged
        {
            if (!(propertyPath.Body is MemberExpression body))
            {
                throw new ArgumentException($"{nameof(propertyPath)} body does not return the value of a property.");
            }

            source.RemoveHandler(handler, body.Member.Name);
        }

        public static void EnsureHandler(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler)
        {
            // Removing first means calling EnsureHandler again does not leave the same handler
            // registered twice.
            source.RemoveHandler(handler);
            source.AddHandler(handler);
        }

        public static void EnsureHandler(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler, string propertyName)
        {
            source.RemoveHandler(handler, propertyName);
            source.AddHandler(handler, propertyName);
        }

        public static void EnsureHandler<TSource, TProperty>(this TSource source, EventHandler<PropertyChangedEventArgs> handler, Expression<Func<TSource, TProperty>> propertyPath)
            where TSource : INotifyPropertyChanged
        {
            if (!(propertyPath.Body is MemberExpression body))
            {
                throw new ArgumentException($"{nameof(propertyPath)} body does not return the value of a property.");
            }

            // Both calls use the same extracted name, so the removal targets the registration that
            // the add creates.
            source.RemoveHandler(handler, body.Member.Name);
            source.AddHandler(handler, body.Member.Name);
        }
    }
}
