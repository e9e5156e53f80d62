/*
 * Holds the values for a group of tab items: an item collection, a section caption, a separator
 * switch and a minimum bar width. None of these values is read by the code here, so they take
 * effect only through whatever binds to them. OnApplyTemplate only looks up the radius border
 * part.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace CalvoMex.UI.Controls
{
    public class EZMTabGroupV2 : Control
    {
        public static readonly DependencyProperty TabItemsProperty = DependencyProperty.Register("TabItems", typeof(Collection<object>), typeof(EZMTabGroupV2));
        public static readonly DependencyProperty TabSectionTextProperty = DependencyProperty.Register("TabSectionText", typeof(string), typeof(EZMTabGroupV2));
        /// <summary>
        /// No default is given, so HideTabSeperator starts false.
        /// </summary>
        public static readonly DependencyProperty HideTabSeperatorProperty = DependencyProperty.Register("HideTabSeperator", typeof(bool), typeof(EZMTabGroupV2), new PropertyMetadata(new PropertyChangedCallback(HideTabSeperatorChanged)));
        public static readonly DependencyProperty MinBarWidthProperty = DependencyProperty.Register("MinBarWidth", typeof(double), typeof(EZMTabGroupV2));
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
        public double MinBarWidth
        {
            get { return (double)GetValue(MinBarWidthProperty); }
            set { SetValue(MinBarWidthProperty, value); }
        }

        public Collection<object> TabItems
        {
            get { return (Collection<object>)GetValue(TabItemsProperty); }
            set { SetValue(TabItemsProperty, value); }
        }

        public Border partRadiusBorder { get; set; }
        public ItemsControl partItemsControl { get; set; }

        /// <summary>
        /// Each instance gets its own collection here rather than one shared registered default, so
        /// items added to one group do not appear in another.
        /// </summary>
        public EZMTabGroupV2() { TabItems = new Collection<object>(); }
        static EZMTabGroupV2() { DefaultStyleKeyProperty.OverrideMetadata(typeof(EZMTabGroupV2), new FrameworkPropertyMetadata(typeof(EZMTabGroupV2))); }

        /// <summary>
        /// Writes the new value back to the same property. That uses SetCurrentValue, which
        /// keeps any binding or style value in place.
        /// </summary>
        private static void HideTabSeperatorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) => ((EZMTabGroupV2)sender).SetCurrentValue(HideTabSeperatorProperty, (bool)e.NewValue);

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Null when the template has no part of that name or the part is not a Border, since
            // as returns null on a type mismatch.
            partRadiusBorder = GetTemplateChild("PART_RadiusBorder") as Border;
        }
    }
}
