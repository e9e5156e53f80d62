using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Runtime.CompilerServices;

namespace RendaBex.ViewModel
{
    public class CommonBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Multicast event for property change notifications.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies listeners that the value for a property has been changed.
        /// </summary>
        /// <param name="propertyName">Name of the property used to notify listeners.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Every notification is also written to the console.
            Console.WriteLine("OnPropertyChanged " + propertyName);

            // Copying to a local means a handler removed between the null test and the call cannot
            // cause a null dereference.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        protected bool SetField<T>(ref T field, T value, string propertyName)
        {
            // EqualityComparer<T>.Default uses Equals, so for reference types without an override
            // only the same instance counts as equal. Equal values raise no notification and
            // return false.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

    }
}
