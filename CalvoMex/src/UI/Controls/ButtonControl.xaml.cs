/*
 * A user control that shows a caption and an image and reports clicks on its inner button as its
 * own Click event. Each dependency property has a static change callback that copies the new value
 * straight into a named child element (text or imagesource). Source and ImageMargin take strings,
 * which the WPF converters turn into an ImageSource and a Thickness before they are stored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CalvoMex.UI.Controls
{
	/// <summary>
	/// Interaction logic for ButtonControl.xaml
	/// </summary>
	public partial class ButtonControl : UserControl
	{
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}



		/// <summary>
		/// Reading returns the stored ImageSource's ToString(), so the string read back can differ
		/// from the string that was set; setting null clears the image.
		/// </summary>
		public string Source
		{
			get { return GetValue(ImageSourceProperty)?.ToString(); }
			set { SetValue(ImageSourceProperty, value == null ? null : new ImageSourceConverter().ConvertFromString(value)); }
		}



		/// <summary>
		/// Parsed by ThicknessConverter: "4" gives a uniform margin of 4, and "1,2,3,4" gives left,
		/// top, right and bottom.
		/// </summary>
		public string ImageMargin
		{
			get { return GetValue(ImageMarginProperty)?.ToString(); }
			set { SetValue(ImageMarginProperty, new ThicknessConverter().ConvertFromString(value)); }
		}



		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof(string), typeof(ButtonControl), new PropertyMetadata(TextPropertyChanged));

		/// <summary>
		/// Registered under the name "Source", which is the name XAML and bindings use, although
		/// the field is called ImageSourceProperty.
		/// </summary>
		public static readonly DependencyProperty ImageSourceProperty =
		   DependencyProperty.Register("Source", typeof(ImageSource), typeof(ButtonControl), new PropertyMetadata(ImageSourcePropertyChanged));

		public static readonly DependencyProperty ImageMarginProperty =
			DependencyProperty.Register("ImageMargin", typeof(Thickness), typeof(ButtonControl),  new PropertyMetadata(ImageMarginPropertyChanged));

		public static readonly RoutedEvent ClickEvent =
			EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble,
			typeof(RoutedEventHandler), typeof(ButtonControl));

		/// <summary>
		/// Click is a plain CLR event; ClickEvent serves only as the RoutedEvent stamped on the
		/// arguments passed to its handlers.
		/// </summary>
		public event RoutedEventHandler Click;

		public ButtonControl()
		{
			InitializeComponent();

		}

		public static void TextPropertyChanged(DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			(sender as ButtonControl).text.Text = (string)e.NewValue;

		}

		public static void ImageSourcePropertyChanged(DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
		{

			(sender as ButtonControl).imagesource.Source = (ImageSource)e.NewValue;
		}

		public static void ImageMarginPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as ButtonControl).imagesource.Margin = (Thickness)e.NewValue;
		}

		/// <summary>
		/// The event's source is this control rather than the inner button, so handlers see the
		/// ButtonControl.
		/// </summary>
		private void button_Click(object sender, RoutedEventArgs e)
		{
			Click?.Invoke(this, new RoutedEventArgs(ClickEvent, this));
		}
	}
}
