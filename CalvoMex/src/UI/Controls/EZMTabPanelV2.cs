/*
 * Keeps a list of tab groups in StackItems and restyles their borders so that neighbouring groups
 * read as one strip. The first group gets rounded left corners, the last gets rounded right
 * corners, and the groups between lose their side edges. UpdateStackItems does this work. It runs
 * when a collection is assigned through the StackItems setter, and again when the template's
 * PART_ScrollViewer raises Loaded. Adding items to a Collection<object> raises no notice, so that
 * Loaded pass is what styles items added after assignment.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CalvoMex.UI.Controls
{
    public class EZMTabPanelV2 : Control 
    {
        //Dependency Properties
        public static readonly DependencyProperty StackItemsProperty = DependencyProperty.Register("StackItems", typeof(System.Collections.ObjectModel.Collection<object>), typeof(EZMTabPanelV2));
        public static readonly DependencyProperty PanelStateProperty = DependencyProperty.Register("PanelState", typeof(Visibility), typeof(EZMTabPanelV2));

        //Properties
        public System.Collections.ObjectModel.Collection<object> StackItems
        {
            get { return (System.Collections.ObjectModel.Collection<object>)GetValue(StackItemsProperty); }
            set
            {
                SetValue(StackItemsProperty, value);
                UpdateStackItems();
            }
        }
        public Visibility PanelState
        {
            get { return (Visibility)GetValue(PanelStateProperty); }
            set { SetValue(PanelStateProperty, value); }
        }

        /// <summary>
        /// Held so OnApplyTemplate can detach _this_Loaded from the old scroll viewer when the
        /// template is applied again.
        /// </summary>
        private ScrollViewer partScrollViewer { get; set; }



        public EZMTabPanelV2()
        {
            // An empty collection makes the setter's UpdateStackItems call return at once.
            StackItems = new System.Collections.ObjectModel.Collection<object>();
        }

        //Define reference style 
        static EZMTabPanelV2()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EZMTabPanelV2), new FrameworkPropertyMetadata(typeof(EZMTabPanelV2)));
        }

        //Methods

        //This function defines the border styling of the first, middle and last tab groups
        private void UpdateStackItems()
        {
            if(StackItems.Count() == 0)
            {
                return;
            }

            // A lone group keeps all four edges and corners. Its border is looked up by name in
            // the group's namescope rather than through its partRadiusBorder member.
            if(StackItems.Count == 1)
            {
                string BorderName;
                var singleItem = StackItems.First() as EZMTabGroupV2;

                BorderName = "partRadiusBorder";
                Border partRadiusBorder = (Border)singleItem.FindName(BorderName);


                partRadiusBorder.Padding = new Thickness(1, 0, 1, 0);
                partRadiusBorder.BorderThickness = new Thickness(2, 2, 2 ,2);
                partRadiusBorder.CornerRadius = new CornerRadius(5, 5, 5, 5);

                return;
            }
            // Thickness takes left, top, right, bottom and CornerRadius takes top-left, top-right,
            // bottom-right, bottom-left. So the first group loses its right edge and rounds only
            // its left corners.
            var firstItem = StackItems.First() as EZMTabGroupV2;
            var lastItem = StackItems.Last() as EZMTabGroupV2;

            Border partRadiusBorderFirst = firstItem.partRadiusBorder;

            partRadiusBorderFirst.Padding = new Thickness(1, 0, 0, 0);
            partRadiusBorderFirst.BorderThickness = new Thickness(2, 2, 0, 2);
            partRadiusBorderFirst.CornerRadius = new CornerRadius(5, 0, 0, 5);

            // Visits indices 1 to Count-2: with three items only index 1, with two items none.
            // Items that are not EZMTabGroupV2 are skipped, and a middle group's CornerRadius is
            // left as it was.
            for (int i = 1; i < StackItems.Count() - 1; i++)
            {
                if (StackItems[i] is EZMTabGroupV2)
                {
                    Border partRadiusBorderMiddle = (StackItems[i] as EZMTabGroupV2).partRadiusBorder;

                    partRadiusBorderMiddle.Padding = new Thickness(0, 1, 0, 1);
                    partRadiusBorderMiddle.BorderThickness = new Thickness(0, 2, 0, 2);
                }
            }

            // Mirror of the first group, with no left edge and only the right corners rounded.
            Border partRadiusBorderLast = lastItem.partRadiusBorder;

            partRadiusBorderLast.Padding = new Thickness(0, 0, 1, 0);
            partRadiusBorderLast.BorderThickness = new Thickness(0, 2, 2, 2);
            partRadiusBorderLast.CornerRadius = new CornerRadius(0, 5, 5, 0);
        }

        private void _this_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateStackItems();
        }

        public override void OnApplyTemplate()
        {
            if (partScrollViewer != null)
            {
                partScrollViewer.Loaded -= _this_Loaded;
            }

            base.OnApplyTemplate();

            partScrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;
            
            partScrollViewer.Loaded += _this_Loaded;
        }
    }
}
