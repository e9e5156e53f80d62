/*
 * Lays out a row of tab groups and styles their borders so that together they form one rounded
 * bar. Styling runs when StackItems is assigned through its CLR setter and again when the panel
 * loads; it does not run when items are later added to the existing collection. Each item is
 * expected to be a tab group whose markup contains a Border named "RadiusBorder".
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace CalvoMex.UI.Controls
{
    /// <summary>
    /// This class represents a tab panel.
    /// A tab panel is essentially a list of EZMTabItemGroup,
    /// with some dynamic display features added.
    /// </summary>
    public partial class EZMTabItemPanel
    {
        public EZMTabItemPanel()
        {
            // Assigned before InitializeComponent, and it goes through the setter, so
            // UpdateStackItems runs once on the empty collection and returns early.
            StackItems = new Collection<object>();
            InitializeComponent();
        }

        public static readonly DependencyProperty StackItemsProperty = DependencyProperty.Register(
            "StackItems",
            typeof(Collection<object>),
            typeof(EZMTabItemPanel));

        /// <summary>
        /// Returns or sets a collection of EZMTabItemGroup.
        /// </summary>
        public Collection<object> StackItems
        {
            get { return (Collection<object>)GetValue(StackItemsProperty); }
            set
            {
                // Assignments made by WPF itself, such as bindings or markup, call SetValue
                // directly and skip this setter. In those cases only the Loaded handler applies
                // the styling.
                SetValue(StackItemsProperty, value);
                UpdateStackItems();
            }
        }

        /// <summary>
        /// Determines how the first and last tabgroup will display 
        /// based on the specified parameters of this tab group.
        /// </summary>
        private void UpdateStackItems()
        {
            if (StackItems.Count() == 0)
                return;

            const string tabGroupBorderName = "RadiusBorder";

            //Only a single tab group
            if (StackItems.Count == 1)
            {
                // The first and last items are cast with as and then dereferenced, so a non-group
                // item in either end position throws.
                var SoleTabGroup = StackItems.First() as EZMTabItemGroup;

                Border SoleTabGroupBorder = (Border)SoleTabGroup.FindName(tabGroupBorderName);

                SoleTabGroupBorder.Padding = new Thickness(1, 0, 1, 0);
                SoleTabGroupBorder.BorderThickness = new Thickness(2.0, 2.0, 2.0, 2.0);
                SoleTabGroupBorder.CornerRadius = new CornerRadius(5.0, 5.0, 5.0, 5.0);
                return;
            }

            var FirstTabItemGroup = StackItems.First() as EZMTabItemGroup;
            var LastTabItemGroup = StackItems.Last() as EZMTabItemGroup;

            Border FirstTabGroupBorder = (Border)FirstTabItemGroup.FindName(tabGroupBorderName);
            // The first group is rounded on the left and left open on the right. The last group
            // mirrors this, so adjacent groups join without a double edge.
            FirstTabGroupBorder.Padding = new Thickness(1, 0, 0, 0);
            FirstTabGroupBorder.BorderThickness = new Thickness(2.0, 2.0, 0, 2.0);
            FirstTabGroupBorder.CornerRadius = new CornerRadius(5.0, 0, 0, 5.0);

            // Middle groups get only top and bottom borders and keep whatever corner radius they
            // already had. For example, with 4 groups this takes items 2 and 3, and with 2 groups
            // it takes none.
            var AllTabGroupsExceptFirstAndLast = StackItems.
                Skip(1).
                Take(StackItems.Count() - 2).
                OfType<EZMTabItemGroup>();

            foreach (var element in AllTabGroupsExceptFirstAndLast)
            {
                Border TabGroupBorder = ((Border)element.FindName(tabGroupBorderName));
                TabGroupBorder.Padding = new Thickness(0, 1, 0, 1);
                TabGroupBorder.BorderThickness = new Thickness(0, 2.0, 0, 2.0);
            }

            Border LastTabGroupBorder = (Border)LastTabItemGroup.FindName(tabGroupBorderName);
            LastTabGroupBorder.Padding = new Thickness(0, 0, 1, 0);
            LastTabGroupBorder.BorderThickness = new Thickness(0, 2.0, 2.0, 2.0);
            LastTabGroupBorder.CornerRadius = new CornerRadius(0, 5.0, 5.0, 0);
        }

        private void _this_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateStackItems();
        }
    }
}
