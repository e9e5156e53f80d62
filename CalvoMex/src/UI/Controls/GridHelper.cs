/*
 * Provides the attached properties Columns and Rows, which rebuild a Grid's column or row
 * definitions whenever the value changes. Setting Columns to 3 clears any existing definitions,
 * including those written in XAML, and adds three default definitions, each sized 1*. The default
 * is -1, so nothing happens until a value is set; zero or a negative value leaves the grid with no
 * definitions. Attaching either property to anything other than a Grid throws ArgumentException.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CalvoMex.UI.Controls
{
    public static class GridHelper
    {

        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.RegisterAttached("Columns", typeof(int), typeof(GridHelper),
            new PropertyMetadata(-1, ColumnsPropertyChanged));

        [AttachedPropertyBrowsableForType(typeof(Grid))]
        public static int GetColumns(Grid target)
        {
            return (int)target.GetValue(ColumnsProperty);
        }

        public static void SetColumns(Grid target, int value)
        {
            target.SetValue(ColumnsProperty, value);
        }

        private static void ColumnsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var targetGrid = d as Grid;
            if (targetGrid == null)
                throw new ArgumentException("Should only be attached to Grids.");

            var value = e.NewValue as int?;
            if (value == null)
                throw new ArgumentException("Value should be int.");

            // Clearing first means that a change from 4 to 2 leaves exactly two columns rather
            // than adding to the old ones.
            targetGrid.ColumnDefinitions.Clear();
            for (var i = 0; i < value; i++)
            {
                targetGrid.ColumnDefinitions.Add(new ColumnDefinition());
            }
        }


        public static readonly DependencyProperty RowsProperty =
            DependencyProperty.RegisterAttached("Rows", typeof(int), typeof(GridHelper),
            new PropertyMetadata(-1, RowsPropertyChanged));

        [AttachedPropertyBrowsableForType(typeof(Grid))]
        public static int GetRows(Grid target)
        {
            return (int)target.GetValue(RowsProperty);
        }

        public static void SetRows(Grid target, int value)
        {
            target.SetValue(RowsProperty, value);
        }

        private static void RowsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var targetGrid = d as Grid;
            if (targetGrid == null)
                throw new ArgumentException("Should only be attached to Grids.");

            var value = e.NewValue as int?;
            if (value == null)
                throw new ArgumentException("Value should be int.");

            // The same rebuild as for columns: the old rows are cleared, then the requested number
            // of default rows is added.
            targetGrid.RowDefinitions.Clear();
            for (var i = 0; i < value; i++)
            {
                targetGrid.RowDefinitions.Add(new RowDefinition());
            }
        }

    }
}
