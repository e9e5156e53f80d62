/*
 * Declares a WPF user control that exposes an image, a title and a body text as dependency
 * properties, so each can be bound, styled or animated from XAML. The visual layout comes from the
 * paired XAML markup, which the constructor loads.
 */
using Microsoft.Win32;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows;
using System.Windows.Media.Animation;
using DevExpress.Xpf.Bars;
using System.Windows.Threading;
using DevExpress.Xpf.Core;

namespace CalvoMex.UI.Controls
{
    /// <summary>
    /// Interaction logic for EZMCarouselImage.xaml
    /// </summary>
    public partial class EZMCarouselImage : UserControl
    {
        /// <summary>
        /// No default value is given, so ImageSource reads null until it is set; the owner type
        /// ties the property to this control.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register
            ("ImageSource", typeof(ImageSource), typeof(EZMCarouselImage), new PropertyMetadata(new PropertyChangedCallback(ImageSourcePropertyChanged)));

        public static readonly DependencyProperty ImageTextProperty =
            DependencyProperty.Register
            ("ImageText", typeof(string), typeof(EZMCarouselImage), new PropertyMetadata(new PropertyChangedCallback(ImageTextPropertyChanged)));

        public static readonly DependencyProperty ImageTitleProperty =
            DependencyProperty.Register
            ("ImageTitle", typeof(string), typeof(EZMCarouselImage), new PropertyMetadata(new PropertyChangedCallback(ImageTitlePropertyChanged)));

        /// <summary>
        /// The wrapper only forwards to GetValue and SetValue. XAML and bindings call SetValue
        /// directly, so any logic added to this setter would not run for them.
        /// </summary>
        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public string ImageText
        {
            get { return (string)GetValue(ImageTextProperty); }
            set { SetValue(ImageTextProperty, value); }
        }

        public string ImageTitle
        {
            get { return (string)GetValue(ImageTitleProperty); }
            set { SetValue(ImageTitleProperty, value); }
        }

        /// <summary>
        /// InitializeComponent loads the XAML and connects its named elements, so those elements
        /// must not be used before this call.
        /// </summary>
        public EZMCarouselImage()
        {
            InitializeComponent();
        }

        private static void ImageSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var image = (EZMCarouselImage)sender;
        }

        private static void ImageTextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var src = (EZMCarouselImage)sender;
        }

        private static void ImageTitlePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var src = (EZMCarouselImage)sender;
        }
    }
}
