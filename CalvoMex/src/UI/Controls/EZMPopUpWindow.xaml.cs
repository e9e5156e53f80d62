using DevExpress.Xpf.Core;

namespace CalvoMex.UI.Controls
{
    /// <summary>
    /// Interaction logic for EZMPopUpWindow.xaml
    /// </summary>
    public partial class EZMPopUpWindow : ThemedWindow
    {
        /// <summary>
        /// Themed DevExpress window with an empty layout, for content supplied by the caller.
        /// </summary>
        public EZMPopUpWindow()
        {
            InitializeComponent();
        }
    }
}
