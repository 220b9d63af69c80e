/*
 * Tests the web album tile against a local WebAlbumsServer that serves two generated JPEGs, sized
 * 4×3 and 6×3, from a temporary folder. The server runs for each test and is stopped in Dispose.
 * The Choose helper builds a tile, points it at a feed and picks a photo in the editor's item
 * picker.
 */
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Shell;
using SkiaSharp;
using Stubs;
using TilesLib.TileViewModels;
using WindowsPhone;
using Xunit;

namespace TileMaster.Tests
{
	public class PicasaTests : PhoneTest, IDisposable
	{
		readonly WebAlbumsServer album;

		public PicasaTests()
		{
			string folder = Directory.CreateTempSubdirectory().FullName;
			foreach (var (name, width) in new[] { ("a.jpg", 4), ("b.jpg", 6) })
				using (var bitmap = new SKBitmap(width, 3))
				using (var file = File.Create(Path.Combine(folder, name)))
					bitmap.Encode(file, SKEncodedImageFormat.Jpeg, 90);
			// The feed and photo addresses in the assertions are all built from album.Address.
			album = new WebAlbumsServer("http://127.0.0.1:50632/", folder);
			album.Start();
		}

		public void Dispose() => album.Stop();

		/// <summary>A web album tile whose photo is chosen in the picker from the album at the address.</summary>
		PicasaTile Choose(string feed, int photo)
		{
			Host.Launch();
			Create("web album");
			var tile = (PicasaTile)App.ViewModel.Tiles[0];
			tile.Address = feed;
			Host.Frame.Navigate(tile.EditUri);
			Host.Run();
			Tap("item");
			var photos = Named<ListBox>("ItemList");
			// A negative index skips selection. Otherwise the test waits until both photos are
			// listed before selecting one.
			if (photo >= 0 && Host.RunUntil(() => photos.Items.Count == 2))
				photos.SelectedItem = photos.Items[photo];
			Host.Run();
			return tile;
		}

		[Fact]
		public void A_photo_of_the_album_is_chosen_in_the_picker()
		{
			var tile = Choose(album.Address + "feed", 1);

			Assert.Equal(("b.jpg", album.Address + "photos/b.jpg"), (tile.Photo.Title, tile.Photo.Address));
			Assert.IsType<TileEditor>(Host.Page);
		}

		[Fact]
		public void The_tile_shows_its_photo_and_Save_puts_it_in_the_media_library()
		{
			var tile = Choose(album.Address + "feed", 1);
			Host.Launch(tile.NavigationUri.OriginalString);
			Assert.Equal(album.Address + "photos/b.jpg", ((BitmapImage)Named<Image>("PhotoImage").Source).UriSource.OriginalString);

			Host.Raise(Host.Page.ApplicationBar.Buttons.Cast<ApplicationBarIconButton>().Single(), "Click", EventArgs.Empty);
			// Save must write the 6×3 photo to the media library as b.jpg and report that it was
			// saved.
			using (var saved = SKBitmap.Decode(Path.Combine(Phone.MediaFolder, "b.jpg")))
				Assert.Equal((6, 3), (saved.Width, saved.Height));
			Assert.Equal("Picture saved!", Phone.Messages.Single());
		}

		[Fact]
		public void A_feed_that_cannot_be_read_is_logged_and_leaves_no_photos()
		{
			// Port 1 has no server, so loading the feed fails. The log gets a "Loading web album"
			// entry and the tile keeps no photos.
			var tile = Choose("http://127.0.0.1:1/feed", -1);

			Assert.True(Host.RunUntil(() => ReadFile(TileMasterPage.LogFile) != null));
			Assert.Contains("Loading web album", ReadFile(TileMasterPage.LogFile));
			Assert.Empty(tile.Photos);
		}
	}
}
