/*
 * Implements property change notification for view models. Every SetValue overload first compares
 * the current and new values with the default equality comparer. Only when they differ does it
 * write the new value (to the field or through a setter callback), run any callback, then raise
 * PropertyChanged, and it returns whether a change happened. Each protected virtual member
 * forwards to an internal static twin that takes the instance explicitly. All notifications meet
 * in one static OnPropertyChanged, which can marshal the event onto the WPF application
 * dispatcher's thread.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace CalvoMex.MVVM
{
    [DataContract]
    public abstract class BindableBase :
        System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns true only when the value changed. CallerMemberName fills in the calling
        /// property's name, so a property setter can call this without naming itself.
        /// </summary>
        protected virtual bool SetValue<T>(ref T storage, T value, bool invokeToUiThread = false, [CallerMemberName] string propertyName = null)
            => SetValue(this, ref storage, value, invokeToUiThread, propertyName);

        /// <summary>
        /// Example: storage 5 and value 5 returns false and raises nothing; value 6 sets storage to
        /// 6, raises PropertyChanged for propertyName and returns true. The field is written before
        /// the event, so handlers that read the property see the new value.
        /// </summary>
        internal static bool SetValue<T>(BindableBase instance, ref T storage, T value, bool invokeToUiThread = false, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(storage, value))
            {
                storage = value;
                instance.OnPropertyChanged(propertyName, invokeToUiThread);
                return true;
            }
            return false;
        }

        protected virtual bool SetValue<T>(ref T storage, T value, out T old, bool invokeToUiThread = false, [CallerMemberName] string propertyName = null)
            => SetValue(this, ref storage, value, out old, invokeToUiThread, propertyName);

        internal static bool SetValue<T>(BindableBase instance, ref T storage, T value, out T old, bool invokeToUiThread = false, [CallerMemberName] string propertyName = null)
        {
            // old is captured before the comparison, so it holds the prior value even when nothing
            // changes and the call returns false.
            old = storage;
            return SetValue(instance, ref storage, value, invokeToUiThread, propertyName);
        }

        protected virtual bool SetValue<TModel, TValue>(ref TValue storage, TValue value, TModel model, Action<TModel, TValue> oldCallback, bool invokeToUiThread = false, [CallerMemberName] string propertyName = null)
            => SetValue(this, ref storage, value, model, oldCallback, invokeToUiThread, propertyName);

        /// <summary>
        /// The callback gets the model and the replaced value after storage already holds the new
        /// value, and it runs before PropertyChanged is raised.
        /// </summary>
        internal static bool SetValue<TModel, TValue>(BindableBase instance, ref TValue storage, TValue value, TModel model, Action<TModel, TValue> oldCallback, bool invokeToUiThread = false, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<TValue>.Default.Equals(storage, value))
            {
                var old = storage;
                storage = value;
                oldCallback(model, old);
                instance.OnPropertyChanged(propertyName, invokeToUiThread);
                return true;
            }
            return false;
        }

        protected virtual bool SetValue<TModel, TValue>(ref TValue storage, TValue value, TModel model, Action<TModel, TValue, TValue> changedCallback, bool invokeToUiThread = false, [CallerMemberName] string propertyName = null)
            => SetValue(this, ref storage, value, model, changedCallback, invokeToUiThread, propertyName);

        /// <summary>
        /// Same ordering as the old-value overload, but the callback receives both the replaced and
        /// the new value. ReactiveBindableBase uses this overload to swap observers between
        /// objects.
        /// </summary>
        internal static bool SetValue<TModel, TValue>(BindableBase instance, ref TValue storage, TValue value, TModel model, Action<TModel, TValue, TValue> changedCallback, bool invokeToUiThread = false, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<TValue>.Default.Equals(storage, value))
            {
                var old = storage;
                storage = value;
                changedCallback(model, old, value);
                instance.OnPropertyChanged(propertyName, invokeToUiThread);
                return true;
            }
            return false;
        }

        protected virtual bool SetValue<TModel, TValue>(TValue old, TValue value, TModel model, Action<TModel, TValue> setCallback, bool invokeToUiThread = false, [CallerMemberName] string propertyName = null)
            => SetValue(this, old, value, model, setCallback, invokeToUiThread, propertyName);

        /// <summary>
        /// Touches no field: the caller passes the current value, and setCallback is responsible
        /// for writing value into the model.
        /// </summary>
        internal static bool SetValue<TModel, TValue>(BindableBase instance, TValue old, TValue value, TModel model, Action<TModel, TValue> setCallback, bool invokeToUiThread = false, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<TValue>.Default.Equals(old, value))
            {
                setCallback(model, value);
                instance.OnPropertyChanged(propertyName, invokeToUiThread);
                return true;
            }
            return false;
        }

        protected virtual bool SetValue<TModel, TValue>(TValue old, TValue value, TModel model, Action<TModel, TValue, TValue> setCallback, bool invokeToUiThread = false, [CallerMemberName] string propertyName = null)
            => SetValue(this, old, value, model, setCallback, invokeToUiThread, propertyName);

        /// <summary>
        /// Like the setter-callback overload above, but the callback also receives the old value.
        /// </summary>
        internal static bool SetValue<TModel, TValue>(BindableBase instance, TValue old, TValue value, TModel model, Action<TModel, TValue, TValue> setCallback, bool invokeToUiThread = false, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<TValue>.Default.Equals(old, value))
            {
                setCallback(model, old, value);
                instance.OnPropertyChanged(propertyName, invokeToUiThread);
                return true;
            }
            return false;
        }

        protected virtual void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
            => OnPropertyChanged(this, propertyExpression);

        /// <summary>
        /// The lambda body must be a member access, such as () =&gt; Name, which yields "Name". Any
        /// other body fails at the cast with InvalidCastException. The event goes through the
        /// virtual instance method, so overrides apply.
        /// </summary>
        internal static void OnPropertyChanged<T>(BindableBase instance, Expression<Func<T>> propertyExpression)
        {
            var memberExpression = (MemberExpression)propertyExpression.Body;
            instance.OnPropertyChanged(memberExpression.Member.Name);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null, bool invokeToUiThread = false)
            => OnPropertyChanged(this, this, propertyName, invokeToUiThread);

        /// <summary>
        /// If resolving the dispatcher throws or returns null, invokeToUiThread is forced to false
        /// and the event is raised directly on the calling thread.
        /// </summary>
        internal static void OnPropertyChanged(BindableBase instance, System.ComponentModel.INotifyPropertyChanged sender, string propertyName, bool invokeToUiThread = false)
        {
            Dispatcher dispatcher = null;
            try { dispatcher = ApplicationDispatcher(); }
            catch (Exception) { invokeToUiThread = false; }
            if (dispatcher == null) invokeToUiThread = false;

            // This branch means the caller is already on the dispatcher's thread, so the event is
            // raised inline.
            if (invokeToUiThread && dispatcher.Thread == Thread.CurrentThread)
            {
                instance.PropertyChanged?
                    .Invoke(sender, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
            else if (invokeToUiThread && dispatcher.Thread != Thread.CurrentThread)
            {
                // Dispatcher.Invoke is synchronous: the calling thread blocks until every handler
                // has run on the UI thread.
                InvokeOn(dispatcher, () =>
                    instance.PropertyChanged?.Invoke(sender,
                        new System.ComponentModel.PropertyChangedEventArgs(propertyName)));
            }
            else
            {
                // Reached when marshaling was not requested or no dispatcher is available.
                instance.PropertyChanged?
                    .Invoke(sender, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    
        /// <summary>
        /// These two stand apart, so that on a platform without WPF only they fail (the first inside
        /// the caller's try) and the caller itself still runs.
        /// </summary>
        private static Dispatcher ApplicationDispatcher() => Application.Current?.Dispatcher;

        private static void InvokeOn(Dispatcher dispatcher, Action action) => dispatcher.Invoke(action);
    }
}
