/*
 * Shows one image at a time from an observable collection and lets back and next buttons cycle
 * through it with wrap-around. The selected item is held in the CurrentImage dependency property.
 * The collection is held in PictureContents, whose change callback moves the CollectionChanged
 * subscription to each new collection. Every edit to the collection and every replacement of it
 * reselects the first item, so the navigation position is lost whenever the list changes.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CalvoMex.UI.Controls
{
    /// <summary>
    /// Interaction logic for EZMPictureCarousel.xaml
    /// </summary>
    public partial class EZMPictureCarousel : UserControl
    {
        /// <summary>
        /// Replacing the whole collection selects its first item, and CollectionChanged is moved
        /// to the replacement collection, so its edits refresh the view too.
        /// </summary>
        public static readonly DependencyProperty PictureContentsProperty =
       DependencyProperty.Register(
           "PictureContents",
           typeof(ObservableCollection<EZMCarouselImage>),
           typeof(EZMPictureCarousel),
           new PropertyMetadata(PictureCollectionPropertyChanged)
           );

        /// <summary>
        /// Has no change callback. Within this class it is assigned by RefreshCarouselImages and
        /// the two navigation handlers.
        /// </summary>
        public static readonly DependencyProperty CurrentImageProperty =
            DependencyProperty.Register(
                "CurrentImage",
                typeof(EZMCarouselImage),
                typeof(EZMPictureCarousel)
                );
        public ObservableCollection<EZMCarouselImage> PictureContents
        {
            get
            {
                return (ObservableCollection<EZMCarouselImage>)GetValue(PictureContentsProperty);
            }
            set
            {
                SetValue(PictureContentsProperty, value);
            }
        }

        public EZMCarouselImage CurrentImage
        {
            get
            {
                return (EZMCarouselImage)GetValue(CurrentImageProperty);
            }
            set
            {
                SetValue(CurrentImageProperty, value);
            }
        }

        public EZMPictureCarousel()
        {
            InitializeComponent();
            // Assigning here also runs the property-changed callback, which hooks CollectionChanged;
            // the collection is still empty, so nothing is selected yet.
            this.PictureContents = new ObservableCollection<EZMCarouselImage>();
            // Bindings in the control's own XAML that have no other source resolve against this
            // instance, including CurrentImage.
            this.DataContext = this;
        }

        private void ContentsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshCarouselImages();
        }
        private void RefreshCarouselImages()
        {
            // On an empty collection CurrentImage is left as it was, so removing the last image
            // does not clear the display.
            if (PictureContents.Count() > 0)
            {
                this.CurrentImage = this.PictureContents[0];
            }
        }

        private static void PictureCollectionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EZMPictureCarousel Sender = (EZMPictureCarousel)sender;
            ObservableCollection<EZMCarouselImage> oldContents = e.OldValue as ObservableCollection<EZMCarouselImage>;
            if (oldContents != null)
            {
                oldContents.CollectionChanged -= Sender.ContentsChanged;
            }
            ObservableCollection<EZMCarouselImage> newContents = e.NewValue as ObservableCollection<EZMCarouselImage>;
            if (newContents != null)
            {
                // Removing the handler first keeps this control subscribed at most once to the new
                // collection.
                newContents.CollectionChanged -= Sender.ContentsChanged;
                newContents.CollectionChanged += Sender.ContentsChanged;
            }
            Sender.RefreshCarouselImages();
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            //If there are less than 2 images we can't really shift the currently display image....
            if (this.PictureContents.Count <= 1)
            {
                return;
            }

            // IndexOf yields -1 when CurrentImage is not in the collection; the check below treats
            // that like index 0.
            int currentIndex = this.PictureContents.IndexOf(this.CurrentImage);
            if (currentIndex <= 0)
            {
                // Wraps backward: with three images, index 0 (or -1) moves to the last image at
                // index 2.
                this.CurrentImage = this.PictureContents.Last();
            }
            else
            {
                this.CurrentImage = this.PictureContents[currentIndex - 1];
            }
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.PictureContents.Count <= 1)
            {
                return;
            }

            // A -1 from IndexOf falls to the else branch and selects index 0, the first image.
            int currentIndex = this.PictureContents.IndexOf(this.CurrentImage);

            // Wraps forward: with three images, index 2 equals Count - 1 and moves back to the
            // first image.
            if (this.PictureContents.Count - 1 == currentIndex)
            {
                this.CurrentImage = this.PictureContents.First();
            }
            else
            {
                this.CurrentImage = this.PictureContents[currentIndex + 1];
            }


        }
    }
}
