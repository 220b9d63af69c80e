/*
 * Hosts the editor for one tile, chosen on a New navigation from the Guid in the "from" query
 * value via GetTile and SelectEditor. Navigating away closes the tile with false, except when the
 * destination is the photo chooser page or the file enumerator page, so the tile stays open while
 * those are shown. The Done button returns only when the app was not started from a pin, a back
 * entry exists and the selected editor reports AvailableFeature.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

using TilesLib;

namespace TileMaster
{
    public partial class TileEditor : PhoneApplicationPage
    {
        // Constructor
        public TileEditor()
        {
            InitializeComponent();

            DataContext = App.ViewModel;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.New)
            {
                App.ViewModel.SelectEditor(App.ViewModel.GetTile(new Guid(this.NavigationContext.QueryString["from"])));
            }
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);

            // Matching is by substring of the destination's original URI string.
            if (!e.Uri.OriginalString.Contains("/PhotoChooserTask.xaml") &&
                !e.Uri.OriginalString.Contains("3648250FileEnumerator;component/SecondaryEnumeratorPage.xaml"))
            {
                // A non-cancelable New navigation leaves the tile open; every other departure
                // closes it.
                if (e.IsCancelable || e.NavigationMode != NavigationMode.New)
                {
                    App.ViewModel.CloseTile(false);
                }
            }
        }

        private void Done_Click(object sender, RoutedEventArgs e)
        {
            // When started from a pin, Done does nothing here.
            if (MainViewModel.StartSource != StartSource.Pin)
            {
                // Exceptions from going back are swallowed, leaving the user on the editor.
                try
                {
                    if (this.NavigationService.CanGoBack)
                    {
                        if (App.ViewModel.SelectedEditor.AvailableFeature)
                        {
                            this.NavigationService.GoBack();
                        }
                    }
                }
                catch { }
            }
        }
    }
}
