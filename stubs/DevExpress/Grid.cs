// Stand-in for DevExpress.Xpf.Grid (DevExpress 22.1): the grid that a PLS Wizard view declares, as an
// inert WPF control holding its columns and view.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Grid
{
    public class GridControl : Control
    {
        public ObservableCollection<GridColumn> Columns { get; } = new ObservableCollection<GridColumn>();
        public TableView View { get; set; }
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
