/*
 * Serves as a blank page that opens the tile whose Guid arrives in the "from" query value on a
 * fresh navigation, and leaves again when the user comes back to it. Loaded and Unloaded attach
 * and detach a handler on the root frame's Unobscured event, so the page reacts to it only while
 * it is in the visual tree. That handler, and any arrival that is not New, steps back and closes
 * the opened tile.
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
    public partial class EmptyPage : PhoneApplicationPage
    {
        // Constructor
        public EmptyPage()
        {
            // Pairing this with the removal in Unloaded stops Unobscured from reaching the page
            // after it has left the tree.
            Loaded += new RoutedEventHandler(EmptyPage_Loaded);
            Unloaded += new RoutedEventHandler(EmptyPage_Unloaded);
        }

        void EmptyPage_Loaded(object sender, RoutedEventArgs e)
        {
            (System.Windows.Application.Current.RootVisual as PhoneApplicationFrame).Unobscured += new EventHandler(EmptyPage_Unobscured);
        }

        void EmptyPage_Unloaded(object sender, RoutedEventArgs e)
        {
            (System.Windows.Application.Current.RootVisual as PhoneApplicationFrame).Unobscured -= new EventHandler(EmptyPage_Unobscured);
        }

        private void EmptyPage_Unobscured(object sender, EventArgs e)
        {
            // Any exception from going back is swallowed, so CloseTile below still runs.
            try
            {
                    if(this.NavigationService.CanGoBack)
                    {
                        this.NavigationService.GoBack();
                    }
            }
            catch { }

            App.ViewModel.CloseTile(true);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Any arrival other than New means the page was revisited, so it steps back; when
            // there is no back entry, it closes the tile instead.
            if (e.NavigationMode != System.Windows.Navigation.NavigationMode.New)
            {
                try
                {
                    if (this.NavigationService.CanGoBack)
                    {
                        this.NavigationService.GoBack();
                    } else
                    {
                        App.ViewModel.CloseTile(true);
                    }
                }
                catch { }
            } else
            {
                // A fresh navigation must carry a Guid string in "from"; a missing key or a badly
                // formed value throws here.
                Guid Id = new Guid(this.NavigationContext.QueryString["from"]);

                App.ViewModel.OpenTile(Id);
            }
        }
    }
}
