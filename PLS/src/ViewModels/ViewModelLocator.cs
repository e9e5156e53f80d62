namespace PLS.ViewModels
{
    /// <summary>
    /// The "Locator" resource of App.xaml: views bind {Binding Main, Source={StaticResource Locator}}
    /// to the one MainViewModel, the "TheMainViewModel" resource that MainWindow shows.
    /// </summary>
    public class ViewModelLocator
    {
        public MainViewModel Main => (MainViewModel)System.Windows.Application.Current.Resources["TheMainViewModel"];
    }
}
