/*
 * Wraps a WindowTolHolder model for WPF binding. The constructor copies its Age and tolerance
 * items into bindable properties, and each edit method writes to both the holder and that copy so
 * they stay in step. Every property setter raises PropertyChanged, so bound views refresh on each
 * assignment.
 */
using RendaBex.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace RendaBex.ViewModel
{
    public class WindowTolHolderVM : INotifyPropertyChanged
    {
        private WindowTolHolder _windowTolHolder;
        private string _age;
        private ObservableCollection<WindowTolItem> _tolItemList;
        private WindowTolItem _selectedTolItem;

        public string Age 
        { 
            get => _age; 
            set
            {
                _age = value;
                OnPropertyChanged("Age");
            }
        }
        public ObservableCollection<WindowTolItem> TolItemList 
        { 
            get => _tolItemList;
            set
            {
                _tolItemList = value;
                OnPropertyChanged("TolItemList");
            }
        }
        public WindowTolItem SelectedTolItem 
        { 
            get => _selectedTolItem;
            set
            {
                _selectedTolItem = value;
                OnPropertyChanged("SelectedTolItem");
            }
        }

        public WindowTolHolderVM(WindowTolHolder holder)
        {
            _windowTolHolder = holder;
            Age = holder.Age;
            // The new collection holds the holder's own item references, so removing
            // SelectedTolItem by reference works on both lists.
            TolItemList = new ObservableCollection<WindowTolItem>(holder.TolItemList);

            if (TolItemList != null && TolItemList.Count() > 0)
                SelectedTolItem = TolItemList[0];
        }

        /// <summary>
        /// Setting only Age would change the view and leave the holder unchanged.
        /// </summary>
        public void SetAge(string age)
        {
            _windowTolHolder.Age = age;
            Age = age;
        }
        public void AddTol(string x, string y)
        {
            WindowTolItem item = new WindowTolItem(x, y);
            
            _windowTolHolder.AddTolItem(item);
            TolItemList.Add(item);
        }
        /// <summary>
        /// The index is read before removal so the selection can move to the item that slides into
        /// that place, or to the first item if none does. For example, with three items, removing
        /// index 1 leaves two and selects index 1; removing index 2 leaves two, 1 &lt; 2, so item 0
        /// is selected.
        /// </summary>
        public void RemoveSelectedTolItem()
        {
            if(SelectedTolItem != null)
            {
                int index = TolItemList.IndexOf(SelectedTolItem);
                TolItemList.Remove(SelectedTolItem);
                _windowTolHolder.TolItemList.Remove(SelectedTolItem);

                if(TolItemList.Count() > 0)
                {
                    if (TolItemList.Count() - 1 < index)
                        SelectedTolItem = TolItemList[0];
                    else
                        SelectedTolItem = TolItemList[index];
                }
                else
                {
                    SelectedTolItem = null;
                }
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Reading the handler into a local first means the null check and the call use the same
        /// delegate.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;

            if (propertyChanged != null)
                propertyChanged(this, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
