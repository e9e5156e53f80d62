using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace CalvoMex.MVVM
{
    /// <summary>
    /// Represents an encapsulated member of type <see cref="INotifyPropertyChanged"/> that is bindable.
    /// </summary>
    public sealed class BindableMember : BindableBase
    {
        /// <summary>
        /// The override below passes this to the base OnPropertyChanged overload together with this
        /// object, so every notification sent through FirePropertyChanged(string) or
        /// OnPropertyChanged(string, bool) carries both the wrapper and the wrapped instance.
        /// Because the property is get-only, it is set once in the constructor and can never be
        /// replaced.
        /// </summary>
        private INotifyPropertyChanged WrappingInstance { get; }

        /// <summary>
        /// Initializes an instance of <see cref="BindableMember"/> that wraps an instance of <see cref="INotifyPropertyChanged"/>.
        /// </summary>
        /// <param name="wrappingInstance">The instance that will be encapsulated by the wrapping instance.</param>
        public BindableMember(INotifyPropertyChanged wrappingInstance)
        {
            // Rejecting null here means the override never passes a null wrapped instance to the
            // base class. Without the check, the failure would show up only at the first
            // notification, far from the caller that passed the bad argument.
            if (wrappingInstance == null) throw new ArgumentNullException(nameof(wrappingInstance));

            // This is the only place the wrapped instance is assigned, so each BindableMember
            // stays tied to one instance for its whole lifetime.
            WrappingInstance = wrappingInstance;
        }

        /// <summary>
        /// Sets the value of the property if the value has changed.
        /// </summary>
        /// <typeparam name="T">Type of the property.</typeparam>
        /// <param name="storage">Reference to a property with both getter and setter.</param>
        /// <param name="value">Desired value for the property.</param>
        /// <param name="invokeToUiThread">Flag indicating that the <see cref="PropertyChanged"/> should be invoked on the UI thread.</param>
        /// <param name="propertyName">Name of the property is used to notify listeners.</param>
        /// <returns>True if value has changed, false otherwise.</returns>

        public bool SetValue<T>(ref T storage, T value, bool invokeToUiThread = false, [CallerMemberName] string propertyName = null) =>
            base.SetValue<T>(ref storage, value, invokeToUiThread, propertyName);

        /// <summary>
        /// Sets the value of the property if the value has changed.
        /// </summary>
        /// <typeparam name="T">Type of the property.</typeparam>
        /// <param name="storage">Reference to a property with both getter and setter.</param>
        /// <param name="value">Desired value for the property.</param>
        /// <param name="old">Outputs the old value of the property.</param>
        /// <param name="invokeToUiThread">Flag indicating that the <see cref="PropertyChanged"/> should be invoked on the UI thread.</param>
        /// <param name="propertyName">Name of the property is used to notify listeners.</param>
        /// <returns>True if value has changed, false otherwise.</returns>

        public bool SetValue<T>(ref T storage, T value, out T old, bool invokeToUiThread = false, [CallerMemberName] string propertyName = null) =>
            base.SetValue<T>(ref storage, value, out old, invokeToUiThread, propertyName);

        /// <summary>
        /// Sets the value of the property if the value has changed.
        /// </summary>
        /// <typeparam name="TModel">Type of the model.</typeparam>
        /// <typeparam name="TValue">Type of the property.</typeparam>
        /// <param name="storage">Reference to a property with both getter and setter.</param>
        /// <param name="value">Desired value for the property.</param>
        /// <param name="model">The model that this value(Second parameter) belongs to.</param>
        /// <param name="oldCallback">Callback is called with the model(Second parameter) as the first parameter as well as the old value (Old property value)..</param>
        /// <param name="invokeToUiThread">Flag indicating that the <see cref="PropertyChanged"/> should be invoked on the UI thread.</param>
        /// <param name="propertyName">Name of the property is used to notify listeners.</param>
        /// <returns>True if value has changed, false otherwise.</returns>

        public bool SetValue<TModel, TValue>(ref TValue storage, TValue value, TModel model, Action<TModel, TValue> oldCallback, bool invokeToUiThread = false, [CallerMemberName] string propertyName = null) =>
         base.SetValue<TModel, TValue>(ref storage, value, model, oldCallback, invokeToUiThread, propertyName);

        /// <summary>
        /// Sets the value of the property if the value has changed.
        /// </summary>
        /// <typeparam name="TModel">Type of the model.</typeparam>
        /// <typeparam name="TValue">Type of the property.</typeparam>
        /// <param name="storage">Reference to a property with both getter and setter.</param>
        /// <param name="value">Desired value for the property.</param>
        /// <param name="model">The model that this value(Second parameter) belongs to.</param>
        /// <param name="changedCallback">Callback is called with the model(Second parameter) as the first parameter, the old value (Old property value) as the second to last parameter, and the current value (Third parameter) as the last param.</param>
        /// <param name="invokeToUiThread">Flag indicating that the <see cref="PropertyChanged"/> should be invoked on the UI thread.</param>
        /// <param name="propertyName">Name of the property is used to notify listeners.</param>
        /// <returns>True if value has changed, false otherwise.</returns>

        public bool SetValue<TModel, TValue>(ref TValue storage, TValue value, TModel model, Action<TModel, TValue, TValue> changedCallback, bool invokeToUiThread = false, [CallerMemberName] string propertyName = null) =>
         base.SetValue<TModel, TValue>(ref storage, value, model, changedCallback, invokeToUiThread, propertyName);
        /// <summary>
        /// Sets the value of the property if the value has changed.
        /// </summary>
        /// <typeparam name="TModel">Type of the model.</typeparam>
        /// <typeparam name="TValue">Type of the property.</typeparam>
        /// <param name="old">Old value of the property.</param>
        /// <param name="value">Desired value for the property.</param>
        /// <param name="model">The model that this value(Second parameter) belongs to.</param>
        /// <param name="setCallback">Callback is called with the model(Second parameter) as the first parameter as well as the value (Third parameter).</param>
        /// <param name="invokeToUiThread">Flag indicating that the <see cref="PropertyChanged"/> should be invoked on the UI thread.</param>
        /// <param name="propertyName">Name of the property is used to notify listeners.</param>
        /// <returns>True if value has changed, false otherwise.</returns>

        public bool SetValue<TModel, TValue>(TValue old, TValue value, TModel model, Action<TModel, TValue> setCallback, bool invokeToUiThread = false, [CallerMemberName] string propertyName = null) =>
        base.SetValue<TModel, TValue>(old, value, model, setCallback, invokeToUiThread, propertyName);
        /// <summary>
        /// Sets the value of the property if the value has changed.
        /// </summary>
        /// <typeparam name="TModel">Type of the model.</typeparam>
        /// <typeparam name="TValue">Type of the property.</typeparam>
        /// <param name="old">Old value of the property.</param>
        /// <param name="value">Desired value for the property.</param>
        /// <param name="model">The model that this value(Second parameter) belongs to.</param>
        /// <param name="setCallback">Callback is called with the model(Second parameter) as the first parameter, the value as the second parameter, and the current value (Third parameter) as the last param.</param>
        /// <param name="invokeToUiThread">Flag indicating that the <see cref="PropertyChanged"/> should be invoked on the UI thread.</param>
        /// <param name="propertyName">Name of the property is used to notify listeners.</param>
        /// <returns>True if value has changed, false otherwise.</returns>

        public bool SetValue<TModel, TValue>(TValue old, TValue value, TModel model, Action<TModel, TValue, TValue> setCallback, bool invokeToUiThread = false, [CallerMemberName] string propertyName = null) =>
        base.SetValue<TModel, TValue>(old, value, model, setCallback, invokeToUiThread, propertyName);

        /// <summary>
        /// Notifies listeners that a property value has changed.
        /// </summary>
        /// <param name="propertyName">Name of the property used to notify listeners.</param>
        /// <param name="invokeToUiThread">Flag indicating that the <see cref="PropertyChanged"/> should be invoked on the UI thread.</param>

        public void FirePropertyChanged([CallerMemberName] string propertyName = null, bool invokeToUiThread = false) =>
            OnPropertyChanged(propertyName, invokeToUiThread);

        /// <summary>
        /// Notifies listeners that a property value has changed.
        /// </summary>
        /// <typeparam name="T">Type of the property expression.</typeparam>
        /// <param name="propertyExpression">Expression containing the property name.</param>

        public void FirePropertyChanged<T>(Expression<Func<T>> propertyExpression) =>
            OnPropertyChanged(propertyExpression);

        /// <summary>
        /// Notifies listeners that a property value has changed.
        /// </summary>
        /// <param name="propertyName">Name of the property used to notify listeners.</param>
        /// <param name="invokeToUiThread">Flag indicating that the <see cref="PropertyChanged"/> should be invoked on the UI thread.</param>

        protected override void OnPropertyChanged(string propertyName, bool invokeToUiThread = false) =>
            OnPropertyChanged(this, WrappingInstance, propertyName, invokeToUiThread);
    }
}
