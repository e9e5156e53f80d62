using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace CalvoMex.MVVM.Behaviors
{
	/// <summary>
	/// Magic way to populate the SelectedItems list with selected items which is otherwise impossible for MVVM design pattern. Magic is shamelessly stolen from BindableSelectedItemsBehavior: http://stackoverflow.com/questions/14503788/how-to-bind-to-the-multiple-selected-items-in-am-new-combobox-in-wpf-4-5/18238942#18238942
	/// </summary>
	public class BindableSelectedItemsBehavior : Behavior<Selector>
	{
		/// <summary>
		/// Binds two-way by default so the bound property receives the list created in OnAttached.
		/// </summary>
		public static DependencyProperty SelectedItemsProperty = DependencyProperty.Register(nameof(SelectedItems), typeof(IList), typeof(BindableSelectedItemsBehavior), new FrameworkPropertyMetadata(null, SelectedItems_PropertyChanged) { BindsTwoWayByDefault = true });

		static void SelectedItems_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Only an assignment from null, or a reset to null, is accepted. Any other change
			// while a list is held throws.
			if (e.OldValue != null && e.NewValue != null)
				throw new InvalidOperationException("SelectedItems DependencyProperty is read-only!");
		}

		public IList SelectedItems
		{
			get { return (IList)GetValue(SelectedItemsProperty); }
			set { SetValue(SelectedItemsProperty, value); }
		}

		void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Mirrors additions and removals into the held list, creating one when none is held.
			var selectedItems = SelectedItems ?? new ObservableCollection<object>();
			foreach (var item in e.AddedItems) selectedItems.Add(item);
			foreach (var item in e.RemovedItems) selectedItems.Remove(item);

			if (SelectedItems == null)
				SelectedItems = selectedItems;
		}

		protected override void OnAttached()
		{
			if (AssociatedObject != null)
			{
				base.OnAttached();

				// Seeded with the current single SelectedItem only.
				var initialObs = new ObservableCollection<object>();
				if (AssociatedObject.SelectedItem != null)
					initialObs.Add(AssociatedObject.SelectedItem);

				// Set before subscribing so the handler always finds a list.
				SelectedItems = initialObs;
				AssociatedObject.SelectionChanged += this.AssociatedObject_SelectionChanged;
			}
		}
		protected override void OnDetaching()
		{
			if (AssociatedObject != null)
			{
				AssociatedObject.SelectionChanged -= this.AssociatedObject_SelectionChanged;
				SelectedItems = null;

				base.OnDetaching();
			}
		}
	}
}
