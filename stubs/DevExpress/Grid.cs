// Stand-in for DevExpress.Xpf.Grid (DevExpress 22.1): the grid that a PLS Wizard view declares, as a
// WPF list of its rows (ItemsSource, SelectedItem), each row an editable box for each column's field.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace DevExpress.Xpf.Grid
{
    public class GridControl : ListBox
    {
        public ObservableCollection<GridColumn> Columns { get; } = new ObservableCollection<GridColumn>();
        public TableView View { get; set; }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            FrameworkElementFactory row = new FrameworkElementFactory(typeof(StackPanel));
            row.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            foreach (GridColumn column in Columns)
            {
                FrameworkElementFactory cell = new FrameworkElementFactory(typeof(TextBox));
                cell.SetValue(FrameworkElement.MinWidthProperty, 60.0);
                cell.SetValue(FrameworkElement.ToolTipProperty, column.Header);
                cell.SetBinding(TextBox.TextProperty, new Binding(column.FieldName));
                row.AppendChild(cell);
            }
            ItemTemplate = new DataTemplate { VisualTree = row };
        }

        // The row being edited is the selected row.
        protected override void OnPreviewGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnPreviewGotKeyboardFocus(e);
            if (e.NewFocus is DependencyObject focus && ContainerFromElement(focus) is DependencyObject container)
                SelectedItem = ItemContainerGenerator.ItemFromContainer(container);
        }
    }

    public class GridColumn : DependencyObject
    {
        public string FieldName { get; set; }
        public object Header { get; set; }
    }

    public class TableView : DependencyObject
    {
        public bool AutoWidth { get; set; }
    }
}
