/*
 * The Edit button looks up the page currently shown in the root frame and, only when it is the
 * MainPage, asks it to hide its panel; otherwise nothing happens.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace TileMaster
{
    public partial class TileController : UserControl
    {
        public TileController()
        {
            InitializeComponent();
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            MainPage page = (((PhoneApplicationFrame)Application.Current.RootVisual).Content) as MainPage;

            if (page != null)
            {
                page.HidePanel(true);
            }
        }
    }
}
