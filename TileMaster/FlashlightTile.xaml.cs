/*
 * Keeps the opened flashlight tile's light on while this page is shown, using SwitchCommand as a
 * toggle in both directions. Leaving the page also closes the tile with false, except on a New
 * navigation that cannot be cancelled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

using TilesLib.TileViewModels;

namespace TileMaster
{
    public partial class FlashlightPage : PhoneApplicationPage
    {
        // Constructor
        public FlashlightPage()
        {
            InitializeComponent();

            DataContext = App.ViewModel;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            FlashlightTile tile = (FlashlightTile)App.ViewModel.OpenedTile;

            if (tile != null)
            {
                // SwitchCommand flips the state, so IsOn is checked first to avoid turning an
                // already lit light off.
                if (!tile.IsOn)
                {
                    tile.SwitchCommand.Execute(null);
                }
            }
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);

            FlashlightTile tile = (FlashlightTile)App.ViewModel.OpenedTile;

            if (tile != null)
            {
                if (tile.IsOn)
                {
                    tile.SwitchCommand.Execute(null);
                }
            }

            // Back navigations and cancelable ones close the tile; only a non-cancelable New
            // navigation leaves it open.
            if (e.IsCancelable || e.NavigationMode != NavigationMode.New)
            {
                App.ViewModel.CloseTile(false);
            }
        }
    }
}
