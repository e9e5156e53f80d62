/*
 * Lets a bindable property hold an INotifyPropertyChanged object and react when named properties
 * of that object change. SetObservableValue stores the object through BindableBase.SetValue with a
 * changed callback. That callback unhooks handlers from the previous object, hooks new ones onto
 * the current object through PropertyChangedEventManager, and runs each reaction once. The
 * registered handlers are kept per instance, keyed first by the concrete bindable type and then by
 * the property name, so a later replacement can remove exactly those handlers. Example: changing a
 * field from A to B that observes "Count" removes the handler from A, adds one to B, calls the
 * reaction, then raises PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace CalvoMex.MVVM
{
    public class ReactiveBindableBase :
        BindableBase
    {
        /// <summary>
        /// Binds one reaction to its owning bindable. This object's method is the delegate
        /// registered with the event manager, so the same instance is needed later to remove it.
        /// </summary>
        private class ObservedHandler<TBindable>
            where TBindable :
                ReactiveBindableBase
        {
            private readonly TBindable _bindable;
            private readonly Action<TBindable> _onObservedChanged;

            public ObservedHandler(TBindable bindable, Action<TBindable> onObservedChanged)
            {
                _bindable = bindable;
                _onObservedChanged = onObservedChanged;
            }

            /// <summary>
            /// The optional parameters match the PropertyChangedEventHandler shape while still
            /// allowing a call with no arguments. The sender and event arguments are ignored.
            /// </summary>
            public void OnObservedChanged(object sender = null, PropertyChangedEventArgs e = null) =>
                _onObservedChanged(_bindable);
        }

        private class PropertyObservers<TBindable> :
            IEnumerable<(string propertyName, ObservedHandler<TBindable> handler)>
            where TBindable :
                ReactiveBindableBase
        {
            private readonly ReadOnlyDictionary<string, ObservedHandler<TBindable>> _observedProperties;

            public PropertyObservers(string observedName, ObservedHandler<TBindable> handler) =>
                _observedProperties = new ReadOnlyDictionary<string, ObservedHandler<TBindable>>(
                    new Dictionary<string, ObservedHandler<TBindable>>(1) { [observedName] = handler });

            /// <summary>
            /// ToDictionary enumerates the input immediately, so any side effects in the sequence
            /// run here. Duplicate observed names throw ArgumentException.
            /// </summary>
            public PropertyObservers(IEnumerable<(string propertyName, ObservedHandler<TBindable> handler)> observers) =>
                _observedProperties = new ReadOnlyDictionary<string, ObservedHandler<TBindable>>(
                    observers.ToDictionary(observer => observer.propertyName, observer => observer.handler));

            /// <summary>
            /// Returns null when the observed name was never registered.
            /// </summary>
            public ObservedHandler<TBindable> GetOrDefault(string observedName)
            {
                _observedProperties.TryGetValue(observedName, out var observer);
                return observer;
            }

            public IEnumerator<(string propertyName, ObservedHandler<TBindable> handler)> GetEnumerator() =>
                _observedProperties.Select(kvp => (kvp.Key, kvp.Value)).GetEnumerator();

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        }

        /// <summary>
        /// Maps a property name to its observers. After the indexer stores null, GetOrDefault
        /// returns null just as it does for a name never stored.
        /// </summary>
        private class BindableProperties<TBindable>
            where TBindable :
                ReactiveBindableBase
        {
            private readonly Dictionary<string, PropertyObservers<TBindable>> _bindableProperties =
                new Dictionary<string, PropertyObservers<TBindable>>();

            public PropertyObservers<TBindable> this[string propertyName]
            {
                set => _bindableProperties[propertyName] = value;
            }

            public PropertyObservers<TBindable> GetOrDefault(string propertyName)
            {
                _bindableProperties.TryGetValue(propertyName, out var properties);
                return properties;
            }
        }

        private class BindableProperties
        {
            /// <summary>
            /// Holds one BindableProperties of TBindable per concrete type, boxed as object because
            /// the generic instances share no common type.
            /// </summary>
            private readonly Dictionary<Type, object> _typedBindables = new Dictionary<Type, object>();

            public BindableProperties<TBindable> GetOrCreateTyped<TBindable>()
                where TBindable :
                    ReactiveBindableBase
            {
                // The type check also guards the cast, so a mismatched entry is replaced by a new
                // one rather than returned.
                if (_typedBindables.TryGetValue(typeof(TBindable), out var untyped)
                    && untyped is BindableProperties<TBindable> typed)
                    return typed;
                var created = new BindableProperties<TBindable>();
                _typedBindables[typeof(TBindable)] = created;
                return created;
            }
        }

        private readonly BindableProperties _bindableProperties = new BindableProperties();

        /// <summary>
        /// propertyName is passed on explicitly; otherwise SetValue's own CallerMemberName would
        /// record the wrong name. The callback runs only when the field actually changes, after the
        /// field is written and before PropertyChanged.
        /// </summary>
        protected static bool SetObservableValue<TBindable, TProperty>(
            ref TProperty field, TProperty value, TBindable @this, string observedName,
            Action<TBindable> onObservedChanged, [CallerMemberName]string propertyName = null)
            where TBindable :
                ReactiveBindableBase
            where TProperty :
                INotifyPropertyChanged =>
            @this.SetValue(
                ref field, value, @this, (bind, prev, curr) =>
                    OnObservablePropertyChanged(prev, bind, curr, propertyName, observedName, onObservedChanged),
                propertyName: propertyName);

        /// <summary>
        /// Because the params array comes last, propertyName cannot use CallerMemberName here and
        /// must be passed by the caller.
        /// </summary>
        protected static bool SetObservableValue<TBindable, TProperty>(
            ref TProperty field, TProperty value, TBindable @this, string propertyName,
            params (string observedName, Action<TBindable> onObservedChanged)[] observedProperties)
            where TBindable :
                ReactiveBindableBase
            where TProperty :
                INotifyPropertyChanged =>
            @this.SetValue(
                ref field, value, @this, (bind, prev, curr) =>
                    OnObservablePropertyChanged(prev, bind, curr, propertyName, observedProperties),
                propertyName: propertyName);

        /// <summary>
        /// Wraps the single observed name and reaction into a one-element array for the general
        /// overload.
        /// </summary>
        protected static void OnObservablePropertyChanged<TBindable, TProperty>(
            TProperty previous, TBindable @this, TProperty current, string propertyName, string observedName,
            Action<TBindable> onObservedChanged)
            where TBindable :
                ReactiveBindableBase
            where TProperty :
                INotifyPropertyChanged =>
            OnObservablePropertyChanged(previous, @this, current, propertyName,
                (observedName, onObservedChanged));

        protected static void OnObservablePropertyChanged<TBindable, TProperty>(
            TProperty previous, TBindable @this, TProperty current, string propertyName,
            params (string observedName, Action<TBindable> onObservedChanged)[] observedProperties)
            where TBindable :
                ReactiveBindableBase
            where TProperty :
                INotifyPropertyChanged
        {
            // Lookups depend on TBindable, so calls for the same property must use the same type
            // argument to find earlier registrations.
            var properties = @this._bindableProperties.GetOrCreateTyped<TBindable>();

            // Unregister handler on old observed property
            if (previous != null && properties.GetOrDefault(propertyName)
                                     is PropertyObservers<TBindable> previousObservers)
            {
                foreach (var (observedName, handler) in previousObservers)
                    if (handler != null)
                        PropertyChangedEventManager.RemoveHandler(previous, handler.OnObservedChanged, observedName);
                // The entry is cleared to null so that a later change with no current object finds
                // nothing to remove.
                properties[propertyName] = null;
            }

            // Register handler on new observed property
            if (current != null)
                properties[propertyName] =
                    new PropertyObservers<TBindable>(observedProperties.Select(observed =>
                    {
                        var (observedName, onObservedChanged) = observed;
                        var handler = new ObservedHandler<TBindable>(@this, onObservedChanged);
                        PropertyChangedEventManager.AddHandler(current, handler.OnObservedChanged, observedName);
                        return (observedName, handler);
                    }));

            // Invoke callback for initial observed properties
            foreach (var (_, onObservedChanged) in observedProperties)
                onObservedChanged(@this);
        }
    }
}
