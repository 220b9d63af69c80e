/*
 * Acts as a shared picker whose contents depend on the "from" query value: "color" shows a color
 * picker, "media" a list of items with a subtitle, and any other value a list of image sources
 * under a changed header. Panels are revealed only on a New navigation, so returning to the page
 * keeps what was already visible. Choosing from a list calls list_SelectionChanged, which
 * navigates back. That Back navigation reaches OnNavigatedFrom, which writes the chosen color or
 * media item to its binding source.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

using TilesLib;

using Coding4Fun.Phone.Controls;

namespace TileMaster
{
    public partial class PickerPage : PhoneApplicationPage
    {
        public PickerPage()
        {
            InitializeComponent();

            DataContext = App.ViewModel;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.New)
            {
                // Indexing QueryString requires "from" to be present in the page URI.
                if (NavigationContext.QueryString["from"] == "color")
                {
                    ColorSelector.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    if (NavigationContext.QueryString["from"] == "media")
                    {
                        ItemList.Visibility = System.Windows.Visibility.Visible;
                        SubtitleText.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        HeaderText.Text = Localization.Resources.ChooseImage;
                        SourceList.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // The value is written to the source only when leaving by Back, which is also how a
            // list choice leaves the page.
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                // The same "from" test as in OnNavigatedTo, so the commit matches the panel that
                // was shown.
                if (NavigationContext.QueryString["from"] == "color")
                {
                    ColorSelector.GetBindingExpression(ColorPicker.ColorProperty).UpdateSource();
                }
                else
                {
                    if (NavigationContext.QueryString["from"] == "media")
                    {
                        // A null selection is not written back, so leaving the media list without
                        // choosing keeps the bound value unchanged.
                        if (ItemList.SelectedItem != null)
                        {
                            ItemList.GetBindingExpression(ListBox.SelectedItemProperty).UpdateSource();
                        }
                    }
                }
            }
        }

        private void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // NavigationService can be null when the handler fires while the page is not hosted by
            // a frame; any exception from going back is swallowed.
            if (this.NavigationService != null)
            {
                try
                {
                    if (this.NavigationService.CanGoBack)
                    {
                        this.NavigationService.GoBack();
                    }
                }
                catch { }
            }
        }
    }
}
