/*
 * Follows tiles through their life: creating them from the menu, selecting, editing with the
 * colour, item and image pickers, pinning, the trial limit, opening a pinned tile and tombstoning.
 * Tiles are reached through App.ViewModel.Tiles in creation order and opened through the Edit
 * helper. Relaunching between steps makes later checks run on a freshly loaded main page.
 */
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using TilesLib;
using TilesLib.TileViewModels;
using WindowsPhone;
using Xunit;

namespace TileMaster.Tests
{
	public class LibraryTests : PhoneTest
	{
		BaseTile Tile(int index) => App.ViewModel.Tiles[index];

		/// <summary>Opens the tile's editor through the tile controller's Edit.</summary>
		void Edit(int index)
		{
			Host.Raise(Items(Named<ListBox>("TileList"))[index], "Hold", new System.Windows.Input.GestureEventArgs());
			Tap("edit");
		}

		[Fact]
		public void Choosing_a_kind_in_the_menu_creates_a_tile_that_the_list_scrolls_to_and_closes_the_menu()
		{
			Host.Launch();
			// The menu is opened first, so the test can check that creating a tile also closes it
			// (margin back to 0).
			Release(-600);
			Create("website");

			Assert.IsType<WebsiteTile>(Tile(0));
			Assert.Same(Tile(0), Named<ListBox>("TileList").ScrolledTo);
			Assert.Equal(0, Named<Grid>("LayoutRoot").Margin.Left);
		}

		[Fact]
		public void Hold_and_TileEdit_select_a_tile_and_a_tap_elsewhere_deselects_it()
		{
			Host.Launch();
			Create("call");
			Host.Raise(Items(Named<ListBox>("TileList"))[0], "Hold", new System.Windows.Input.GestureEventArgs());
			var tileEdit = Host.Find<CheckBox>();
			Host.Click(tileEdit);
			Assert.True(App.ViewModel.HasSelectedTile);

			var panel = Named<Grid>("PanelGrid");
			// A mouse-down on the panel whose source is the TileEdit check box keeps the
			// selection, while one from the title text clears it.
			Host.Raise(panel, "MouseLeftButtonDown", new MouseButtonEventArgs { OriginalSource = tileEdit });
			Assert.True(App.ViewModel.HasSelectedTile);
			Host.Raise(panel, "MouseLeftButtonDown", new MouseButtonEventArgs { OriginalSource = Named<TextBlock>("TitleText") });
			Assert.False(App.ViewModel.HasSelectedTile);
		}

		[Fact]
		public void The_editor_edits_the_tile_with_colour_and_item_from_the_picker_and_Done_goes_back()
		{
			Host.Launch();
			Create("connection settings");
			Host.Launch();
			Edit(0);
			Assert.Same(Tile(0), App.ViewModel.SelectedEditor.Tile);
			Host.Find<TextBox>().Text = "wifi";

			// The colour picker is left with Back, and the colour chosen there is still applied to
			// the tile.
			Tap("colour");
			Assert.Equal(Visibility.Visible, Named<ColorPicker>("ColorSelector").Visibility);
			Named<ColorPicker>("ColorSelector").Color = Color.FromArgb(255, 1, 2, 3);
			Host.Frame.GoBack();
			Host.Run();
			Tap("item");
			var items = Named<ListBox>("ItemList");
			// The item picker for connection settings offers four entries. Selecting index 2 sets
			// the tile's Setting to Cellular and returns to the editor.
			Assert.Equal(4, items.Items.Count);
			items.SelectedItem = items.Items[2];
			Host.Run();

			Assert.IsType<TileEditor>(Host.Page);
			var tile = (ConnectionSettingsTile)Tile(0);
			Assert.Equal(("wifi", Color.FromArgb(255, 1, 2, 3), TilesLib.ConnectionSettingsType.Cellular), (tile.Title, tile.Color, tile.Setting));

			Tap("done");
			Assert.IsType<MainPage>(Host.Page);
			Assert.Null(App.ViewModel.OpenedTile);
		}

		[Fact]
		public void A_second_tile_is_edited_after_the_first_used_the_picker()
		{
			Host.Launch();
			Create("connection settings");
			Create("search");
			Host.Launch();
			Edit(0);
			Tap("item");
			Host.Frame.GoBack();
			Host.Run();
			// Editing tile 1 after tile 0 went through the item picker and back must neither exit
			// the app nor open the wrong tile.
			Tap("done");
			Edit(1);

			Assert.False(Phone.Exited);
			Assert.Same(Tile(1), App.ViewModel.SelectedEditor.Tile);
			Assert.IsType<TileEditor>(Host.Page);
		}

		[Fact]
		public void An_image_from_the_photo_chooser_is_kept_for_Start_and_pinned_with_the_tile()
		{
			Host.Launch();
			Create("flashlight");
			Edit(0);
			Tap("image");
			Assert.Equal("choose image", Named<TextBlock>("HeaderText").Text);
			var sources = Named<ListBox>("SourceList");
			// The chosen photo's three bytes are copied to Shared/ShellContent under the tile's
			// Guid plus .jpg. The tile's Image points there through the isostore: scheme, and the
			// pinned tile reuses that path as its background.
			Phone.Results.Enqueue(new PhotoResult { TaskResult = TaskResult.OK, ChosenPhoto = new MemoryStream(new byte[] { 1, 2, 3 }) });
			sources.SelectedItem = sources.Items.Single();
			Host.Run();

			Assert.IsType<TileEditor>(Host.Page);
			Assert.Equal("isostore:/Shared/ShellContent/" + Tile(0).Guid + ".jpg", Tile(0).Image);
			Assert.Equal(3, IsolatedStorageFile.GetUserStoreForApplication().OpenFile("Shared/ShellContent/" + Tile(0).Guid + ".jpg", FileMode.Open).Length);

			Tap("pin");
			var pinned = ShellTile.ActiveTiles.Last();
			Assert.Equal(("/Empty.xaml?from=" + Tile(0).Guid, "flashlight", Tile(0).Image), (pinned.NavigationUri.OriginalString, pinned.Data.Title, pinned.Data.BackgroundImage.OriginalString));
		}

		[Fact]
		public void In_trial_the_kinds_after_the_first_two_are_unavailable_and_the_pages_check_fails_closed()
		{
			Host.Launch();
			Create("email");
			Host.Launch();
			// In trial, editors 0 and 1 are available and editor 2 is not. Done on the editor then
			// leaves the editor showing.
			Assert.Equal(new[] { true, true, false }, App.ViewModel.TileEditors.Take(3).Select(e => e.AvailableFeature));
			Edit(0);
			Tap("done");
			Assert.IsType<TileEditor>(Host.Page);

			Host.Launch();
			Release(-600);
			// After the menu is opened, Host.Pass(2) ends with the single message "1118" and an
			// exited app.
			Host.Pass(2);
			Assert.Equal("1118", Phone.Messages.Single());
			Assert.True(Phone.Exited);
		}

		[Fact]
		public void Pinned_tiles_are_marked_and_start_the_background_agent()
		{
			Host.Launch();
			Create("sms");
			// No updater is registered until a tile is pinned. After the relaunch, the tile
			// reports IsPinned and the agent exists.
			Assert.Null(ScheduledActionService.Find("Tile updater"));
			Edit(0);
			Tap("pin");
			Host.Launch();

			Assert.True(Tile(0).IsPinned);
			Assert.NotNull(ScheduledActionService.Find("Tile updater"));
		}

		[Fact]
		public void A_pinned_tile_opens_and_does_its_task_with_its_data()
		{
			Host.Launch();
			foreach (var kind in new[] { "connection settings", "email", "call", "sms", "search", "website", "marketplace search" })
				Create(kind);
			((ConnectionSettingsTile)Tile(0)).Setting = TilesLib.ConnectionSettingsType.Bluetooth;
			Phone.Results.Enqueue(new EmailResult { TaskResult = TaskResult.OK, DisplayName = "Ann", Email = "ann@mail.example" });
			Tile(1).ChooseContact();
			Phone.Results.Enqueue(new PhoneNumberResult { TaskResult = TaskResult.OK, DisplayName = "Bob", PhoneNumber = "555" });
			Tile(2).ChooseContact();
			((SmsTile)Tile(3)).Address = "556";
			((SmsTile)Tile(3)).Text = "hi";
			((SearchTile)Tile(4)).Engine = SearchEngine.Google;
			((SearchTile)Tile(4)).Text = "a b";
			((WebsiteTile)Tile(5)).Address = "http://127.0.0.1/";
			((MarketplaceSearchTile)Tile(6)).Text = "game";
			Host.Run();
			var tiles = App.ViewModel.Tiles.ToList();
			Phone.Tasks.Clear();

			foreach (var tile in tiles)
				Host.Launch(tile.NavigationUri.OriginalString);

			// The Google search encodes the space as +, and a marketplace search tile whose
			// content type was never set reports Applications.
			Assert.Equal(new[] { "Bluetooth", "ann@mail.example", "Bob 555", "556 hi", "http://www.google.com/search?q=a+b", "http://127.0.0.1/", "Applications game" }, new[] {
				((ConnectionSettingsTask)Phone.Tasks[0]).ConnectionSettingsType.ToString(), ((EmailComposeTask)Phone.Tasks[1]).To,
				((PhoneCallTask)Phone.Tasks[2]).DisplayName + " " + ((PhoneCallTask)Phone.Tasks[2]).PhoneNumber, ((SmsComposeTask)Phone.Tasks[3]).To + " " + ((SmsComposeTask)Phone.Tasks[3]).Body,
				((WebBrowserTask)Phone.Tasks[4]).Uri.AbsoluteUri, ((WebBrowserTask)Phone.Tasks[5]).Uri.OriginalString,
				((MarketplaceSearchTask)Phone.Tasks[6]).ContentType + " " + ((MarketplaceSearchTask)Phone.Tasks[6]).SearchTerms });
			Assert.Equal(StartSource.Secondary, MainViewModel.StartSource);
			// Opened from a secondary tile, the app exits when the frame raises Unobscured.
			Host.Raise(Host.Frame, "Unobscured", EventArgs.Empty);
			Assert.True(Phone.Exited);
		}

		[Fact]
		public void The_flashlight_tile_lights_while_its_page_shows_and_Back_leaves_the_app()
		{
			Host.Launch();
			Create("flashlight");
			string address = Tile(0).NavigationUri.OriginalString;
			Host.Launch(address);
			Assert.IsType<FlashlightPage>(Host.Page);
			Assert.True(Phone.LightOn);

			// Going back from the flashlight page switches the light off, clears OpenedTile and
			// leaves the app.
			Host.Frame.GoBack();
			Host.Run();
			Assert.False(Phone.LightOn);
			Assert.Null(App.ViewModel.OpenedTile);
			Assert.True(Phone.Exited);
		}

		[Fact]
		public void Deactivation_keeps_the_tiles_and_the_open_tile_over_a_tombstone()
		{
			Host.Launch();
			Create("website");
			Edit(0);
			var guid = Tile(0).Guid;
			Host.Deactivate();
			// After a tombstone, the open tile is found again by its Guid and the editor shows
			// that same instance. StartSource becomes Navigate.
			Host.Activate(tombstoned: true);

			Assert.Equal(guid, App.ViewModel.OpenedTile.Guid);
			Assert.Same(App.ViewModel.OpenedTile, App.ViewModel.SelectedEditor.Tile);
			Assert.IsType<TileEditor>(Host.Page);
			Assert.Equal(StartSource.Navigate, MainViewModel.StartSource);

			var model = App.ViewModel;
			Host.Deactivate();
			// Without a tombstone, the same view model instance survives, and Close later clears
			// MainViewModel.IsoGuard.
			Host.Activate(tombstoned: false);
			Assert.Same(model, App.ViewModel);

			Host.Close();
			Assert.Null(MainViewModel.IsoGuard);
		}
	}
}
