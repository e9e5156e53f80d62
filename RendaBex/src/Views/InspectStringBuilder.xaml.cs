/*
 * Window for building an inspect string, in which each button and the text box pass the user's
 * action to the InspectStringBuilderViewModel held in DataContext, which does the string work. A
 * variable button inserts its variable at the caret of FinalInsStringBox, and each key release
 * rebuilds the example string from the box's text.
 */
using DevExpress.Xpf.Core;
using RendaBex.Model;
using RendaBex.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RendaBex.Views
{
    /// <summary>
    /// Interaction logic for InspectStringBuilder.xaml
    /// </summary>
    public partial class InspectStringBuilder : DXWindow
    {
        public InspectStringBuilder()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so InitializeComponent runs before the view
        /// model is assigned.
        /// </summary>
        public InspectStringBuilder(InspectStringBuilderViewModel vm) : this()
        {
            this.DataContext = vm;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void AddVariable_Click(object sender, RoutedEventArgs e)
        {
            InspectStringBuilderViewModel viewModel = (InspectStringBuilderViewModel)DataContext;
            // The variable is the one of the button clicked.
            viewModel.SelectedVariable = (InspectVariableItem)((Button)sender).DataContext;
            InspectVariableItem item = viewModel.SelectedVariable;

            // SelectionStart is the caret position, or the start of any selection; after typing
            // five characters it is 5, so the variable goes in at index 5.
            int index = FinalInsStringBox.SelectionStart;            

            viewModel.AddVariableToString(item, index);
        }

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            InspectStringBuilderViewModel viewModel = (InspectStringBuilderViewModel)DataContext;

            // The example is rebuilt from the whole text on each key release, not only from the
            // changed character.
            viewModel.UpdateExampleString(FinalInsStringBox.Text);
        }

        private void showAll_Click(object sender, RoutedEventArgs e)
        {
            InspectStringBuilderViewModel viewModel = (InspectStringBuilderViewModel)DataContext;

            viewModel.FlipShowAll();
        }
    }
}
