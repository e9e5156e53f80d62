/*
 * Provides one titled group on the tab strip, holding a collection of items and exposing a section
 * caption, a separator flag and a minimum width. Only MinBarWidth is pushed into a named element
 * by code; the other properties have no change logic here. The panel control restyles the group's
 * named border depending on where the group sits in the strip.
 */
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace CalvoMex.UI.Controls
{
    /// <summary>
    /// This class represents a tab group.
    /// A tab group contains a list of items.
    /// Tab group is housed in a panel with a rounded edge border.
    /// </summary>
    public partial class EZMTabItemGroup : UserControl
    {
        /// <summary>
        /// Registered without a default value, so each instance assigns its own collection in the
        /// constructor. A reference-type default in the metadata would be shared by every group.
        /// </summary>
        public static readonly DependencyProperty TabItemsProperty =
            DependencyProperty.Register("TabItems",
            typeof(Collection<object>), typeof(EZMTabItemGroup));

        public static readonly DependencyProperty TabSectionTextProperty =
            DependencyProperty.Register("TabSectionText",
            typeof(string), typeof(EZMTabItemGroup));

        public static readonly DependencyProperty HideTabSeperatorProperty = DependencyProperty.Register(
            "HideTabSeperator",
            typeof(bool),
            typeof(EZMTabItemGroup),
            new PropertyMetadata(HideTabSeperatorChanged));

        /// <summary>
        /// The int value is copied into the item control's MinWidth, so setting it to 0 removes any
        /// minimum.
        /// </summary>
        public static readonly DependencyProperty MinBarWidthProperty = DependencyProperty.Register(
            "MinBarWidth",
            typeof(int),
            typeof(EZMTabItemGroup),
            new PropertyMetadata(MinWidthPropChanged));

        public bool HideTabSeperator
        {
            get { return (bool)GetValue(HideTabSeperatorProperty); }
            set { SetValue(HideTabSeperatorProperty, value); }
        }

        public string TabSectionText
        {
            get { return (string)GetValue(TabSectionTextProperty); }
            set { SetValue(TabSectionTextProperty, value); }
        }

        public int MinBarWidth
        {
            get { return (int)GetValue(MinBarWidthProperty); }
            set { SetValue(MinBarWidthProperty, value); }
        }

        public Collection<object> TabItems
        {
            get { return (Collection<object>)GetValue(TabItemsProperty); }
            set { SetValue(TabItemsProperty, value); }
        }

        public EZMTabItemGroup()
        {
            TabItems = new Collection<object>();
            InitializeComponent();
        }

        /// <summary>
        /// Changes the min width of the tab.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void MinWidthPropChanged(
            DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            ((EZMTabItemGroup)sender).TabItemsItemControl.MinWidth = (int)e.NewValue;
        }

        /// <summary>
        /// Writes the new value back as the current value, which leaves any binding on the property
        /// in place.
        /// </summary>
        private static void HideTabSeperatorChanged(
            DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            var Sender = (EZMTabItemGroup)sender;
            Sender.SetCurrentValue(HideTabSeperatorProperty, (bool)e.NewValue);
        }
    }
}
