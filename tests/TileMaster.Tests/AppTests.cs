/*
 * Drives the main page through Host and checks what the user sees: the first-run state, restored
 * tiles, the sliding menu and its release rules, tile holding, the photo page gestures, the strip
 * background and the unhandled-exception path. Every test starts from the phone that PhoneTest
 * resets. Later steps in a test rely on the storage, settings and menu position that earlier steps
 * left behind.
 */
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;
using TilesLib;
using WindowsPhone;
using Xunit;

namespace TileMaster.Tests
{
	public class AppTests : PhoneTest
	{
		[Fact]
		public void Launch_opens_the_main_page_with_the_welcome_view_on_first_run()
		{
			Host.Launch();

			// A fresh store shows the welcome grid, and the storyboard under resource key "3328"
			// is expected to hold exactly five animations.
			var page = Assert.IsType<MainPage>(Host.Page);
			Assert.Equal(Visibility.Visible, Named<Grid>("WelcomeGrid").Visibility);
			Assert.Equal(5, ((Storyboard)page.Resources["3328"]).Children.Count);
			Assert.Equal(StartSource.UIPage, MainViewModel.StartSource);

			// Creating the file "3658" in isolated storage is what hides the welcome grid, so it
			// must exist before the next launch.
			using (var store = IsolatedStorageFile.GetUserStoreForApplication())
				store.CreateFile("3658").Dispose();
			Host.Launch();
			Assert.Equal(Visibility.Collapsed, Named<Grid>("WelcomeGrid").Visibility);

			// A stale value under setting "3723" is overwritten with MainViewModel.ContentVersion
			// during launch.
			IsolatedStorageSettings.ApplicationSettings["3723"] = "0";
			Host.Launch();
			Assert.Equal(MainViewModel.ContentVersion, IsolatedStorageSettings.ApplicationSettings["3723"]);
		}

		[Fact]
		public void Launch_lists_the_saved_tiles_each_with_its_entry_animation_and_the_first_done_finishes_the_UI()
		{
			Host.Launch();
			Create("flashlight");
			Create("sms");
			// Closing and relaunching makes the list show the saved tiles in creation order. Each
			// is at full opacity once its entry animation has run.
			Host.Close();
			Host.Launch();

			var tiles = Items(Named<ListBox>("TileList"));
			Assert.Equal(new[] { "flashlight", "sms" }, tiles.Select(t => ((TilesLib.TileViewModels.BaseTile)t.DataContext).Title));
			Assert.All(tiles, t => Assert.Equal(1, t.Opacity));
			Assert.Same(App.ViewModel, Host.Page.DataContext);
			Assert.True(App.ViewModel.TileEditors[1].AvailableFeature);
		}

		[Fact]
		public void Dragging_moves_the_page_within_the_menu_and_fades_title_panel_and_overlay()
		{
			Host.Launch();
			var overlay = Named<ListBox>("OverlayList");

			// At -199, half of the 398-pixel travel, the title, panel and overlay are each at
			// opacity 0.5, and the overlay is shown.
			Drag(-199);
			Assert.Equal(-199, Named<Grid>("LayoutRoot").Margin.Left);
			Assert.Equal(new[] { 0.5, 0.5, 0.5 }, new[] { Named<TextBlock>("TitleText").Opacity, Named<Grid>("PanelGrid").Opacity, overlay.Opacity });
			Assert.Equal(Visibility.Visible, overlay.Visibility);

			// The margin stays within -398..0. A drag of -1000 stops at -398, and +1000 brings it
			// back to 0, where the overlay collapses again.
			Drag(-1000);
			Assert.Equal(-398, Named<Grid>("LayoutRoot").Margin.Left);
			Drag(1000);
			Assert.Equal(0, Named<Grid>("LayoutRoot").Margin.Left);
			Assert.Equal(Visibility.Collapsed, overlay.Visibility);
		}

		[Fact]
		public void Release_opens_or_shuts_by_direction_when_fast_and_past_240_when_slow()
		{
			// Cases are (drag, release velocity, final margin). A fast left flick opens to -398
			// and a fast right one shuts to 0, whatever the drag. Slow releases at -100 decide by
			// position: -250 is past 240 and opens, while -230 falls short and shuts.
			foreach (var (drag, velocity, end) in new[] { (-100.0, -600.0, -398.0), (-300, 600, 0), (-250, -100, -398), (-230, -100, 0) })
			{
				Host.Launch();
				Drag(drag);
				Release(velocity);
				Assert.Equal(end, Named<Grid>("LayoutRoot").Margin.Left);
			}
		}

		[Fact]
		public void The_back_button_and_the_back_area_close_the_open_menu()
		{
			foreach (var close in new Action[] { () => Tap("back"),
				() => Host.Raise(Named<ListBox>("OverlayList"), "MouseLeftButtonUp", new MouseButtonEventArgs()) })
			{
				Host.Launch();
				Release(-600);
				Assert.Equal(-398, Named<Grid>("LayoutRoot").Margin.Left);
				close();
				Assert.Equal(0, Named<Grid>("LayoutRoot").Margin.Left);
			}
		}

		[Fact]
		public void A_touch_inside_an_element_that_blocks_manipulation_does_not_slide_until_it_leaves()
		{
			Host.Launch();
			// A MouseEnter whose source is the email button puts the touch inside a
			// manipulation-blocking element. The following drag then leaves the margin at 0 until
			// MouseLeave clears that state.
			Host.Raise(Host.Page, "MouseEnter", new MouseEventArgs { OriginalSource = Host.Find<Button>(b => (string)b.Content == "email") });
			Drag(-100);
			Assert.Equal(0, Named<Grid>("LayoutRoot").Margin.Left);

			Host.Raise(Host.Page, "MouseLeave", new MouseEventArgs());
			Drag(-100);
			Assert.Equal(-100, Named<Grid>("LayoutRoot").Margin.Left);
		}

		[Fact]
		public void Hold_puts_the_one_TileController_on_the_tile_and_its_Edit_opens_the_editor_and_works_only_there()
		{
			Host.Launch();
			Create("flashlight");
			Create("call");
			var tiles = Items(Named<ListBox>("TileList")).Cast<Grid>().ToList();

			// Holding a second tile moves the same TileController instance over, leaving the first
			// tile without one.
			Host.Raise(tiles[0], "Hold", new System.Windows.Input.GestureEventArgs());
			var controller = tiles[0].Children.OfType<TileController>().Single();
			Host.Raise(tiles[1], "Hold", new System.Windows.Input.GestureEventArgs());
			Assert.Same(controller, tiles[1].Children.OfType<TileController>().Single());
			Assert.Empty(tiles[0].Children.OfType<TileController>());

			var edit = PhoneHost.Host.Elements(controller).OfType<HyperlinkButton>().Single();
			var main = Host.Page;
			// The menu is opened first, so the margin check after Edit shows that opening the
			// editor also slides the main page back to 0.
			Release(-600);
			Host.Click(edit);
			Assert.IsType<TileEditor>(Host.Page);
			Assert.Equal(0, ((Grid)main.FindName("LayoutRoot")).Margin.Left);
			Host.Raise(edit, "Click", new RoutedEventArgs());
			Assert.IsType<TileEditor>(Host.Page);
		}

		[Fact]
		public void The_Picasa_page_resets_moves_pinches_and_turns_the_photo()
		{
			Host.Launch("/PicasaEditor.xaml");
			var transform = Named<CompositeTransform>("PhotoTransform");
			var gestures = GestureService.GetGestureListener(Named<Image>("PhotoImage"));

			Host.Raise(gestures, "DragDelta", new DragDeltaGestureEventArgs { HorizontalChange = 5, VerticalChange = 7 });
			Assert.Equal((5, 7), (transform.TranslateX, transform.TranslateY));

			transform.ScaleX = 2;
			// The pinch centre is the midpoint of (10,20) and (30,60), which is (20,40). A
			// distance ratio of 2 on a starting ScaleX of 2 gives 4 on both axes, and the angle
			// delta becomes the rotation.
			Host.Raise(gestures, "PinchStarted", new PinchStartedGestureEventArgs(new Point(10, 20), new Point(30, 60)));
			Host.Raise(gestures, "PinchDelta", new PinchGestureEventArgs { DistanceRatio = 2, TotalAngleDelta = 30 });
			Assert.Equal((20, 40, 4, 4, 30), (transform.CenterX, transform.CenterY, transform.ScaleX, transform.ScaleY, transform.Rotation));

			Host.Raise(gestures, "DoubleTap", new Microsoft.Phone.Controls.GestureEventArgs());
			Assert.Equal((0, 0, 1, 1, 0), (transform.TranslateX, transform.TranslateY, transform.ScaleX, transform.ScaleY, transform.Rotation));
		}

		[Fact]
		public void RibBack_keeps_one_strip_per_5_pixels_filled_with_its_background()
		{
			Host.Launch();
			var rib = Host.Find<RibBack>();
			var strips = (StackPanel)rib.FindName("LayoutRoot");

			// A height of 23 pixels gives five strips (4.6 rounded up), and 10 gives two. The
			// first strip survives the shrink, so strips are trimmed rather than rebuilt.
			Host.Raise(rib, "SizeChanged", new SizeChangedEventArgs(new Size(100, 23)));
			Assert.Equal(5, strips.Children.Count);
			var first = strips.Children[0];
			Host.Raise(rib, "SizeChanged", new SizeChangedEventArgs(new Size(100, 10)));
			Assert.Equal(2, strips.Children.Count);
			Assert.Same(first, strips.Children[0]);

			var brush = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
			rib.Background = brush;
			Assert.All(strips.Children, s => Assert.Same(brush, ((Rectangle)s).Fill));
		}

		[Fact]
		public void The_Info_button_goes_nowhere_and_breaks_nothing()
		{
			Host.Launch();
			Tap("info");

			Assert.IsType<MainPage>(Host.Page);
			Assert.False(Phone.Exited);
		}

		[Fact]
		public void An_unhandled_exception_asks_and_then_stops_where_the_report_needs_its_hidden_texts()
		{
			Host.Launch();
			// The exception is thrown on the dispatcher, so only Host.Run delivers it. The test
			// then expects a single message "1118", no launched task and an exited app.
			System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => throw new InvalidOperationException("outer", new Exception("inner")));
			Host.Run();

			Assert.Equal("1118", Phone.Messages.Single());
			Assert.Empty(Phone.Tasks);
			Assert.True(Phone.Exited);
		}
	}
}
