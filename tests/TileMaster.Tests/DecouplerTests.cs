/*
 * Exercises the IDecoupler that MainViewModel exposes after a launch, checking how each call
 * reaches the phone. Covered are background agent registration and its errors, secondary tile
 * pinning, launcher and chooser tasks, saving a picture, message boxes and exit. Assertions read
 * the phone's recorded messages, tasks, scheduled actions and media folder by the order in which
 * the calls were made.
 */
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using SkiaSharp;
using System.Windows;
using System.Windows.Media.Imaging;
using TilesLib;
using TilesLib.Decoupling;
using WindowsPhone;
using Xunit;

namespace TileMaster.Tests
{
	public class DecouplerTests : PhoneTest
	{
		readonly IDecoupler decoupler;

		/// <summary>
		/// The decoupler is read from MainViewModel only after Host.Launch, so every test gets the
		/// one the launched app uses.
		/// </summary>
		public DecouplerTests()
		{
			Host.Launch();
			decoupler = MainViewModel.Decoupler;
		}

		/// <summary>
		/// Registers under the updater's own name, so StartBackgroundAgent meets an existing action
		/// that it reports as a clash.
		/// </summary>
		class OtherAction : ScheduledTask
		{
			public OtherAction() : base("Tile updater") { }
		}

		[Fact]
		public void StartBackgroundAgent_registers_the_updater_and_replaces_an_older_one()
		{
			decoupler.StartBackgroundAgent();
			var first = ScheduledActionService.Find("Tile updater");
			// A second call must register a fresh PeriodicTask rather than keep the first.
			decoupler.StartBackgroundAgent();
			var second = (PeriodicTask)ScheduledActionService.Find("Tile updater");

			Assert.NotSame(first, second);
			Assert.Equal("Updates Tile Master secondary tiles.", second.Description);
		}

		[Fact]
		public void StartBackgroundAgent_tells_once_that_agents_are_disabled_until_an_add_succeeds()
		{
			// Two calls while agents are disabled give only one message. A successful add re-arms
			// the warning, so disabling again gives a second.
			Phone.AgentsDisabled = true;
			decoupler.StartBackgroundAgent();
			decoupler.StartBackgroundAgent();
			Assert.Single(Phone.Messages);

			Phone.AgentsDisabled = false;
			decoupler.StartBackgroundAgent();
			Phone.AgentsDisabled = true;
			decoupler.StartBackgroundAgent();
			Assert.Equal(2, Phone.Messages.Count);
		}

		[Fact]
		public void StartBackgroundAgent_is_quiet_at_the_maximum_and_logs_other_errors()
		{
			Phone.MaxActions = 0;
			decoupler.StartBackgroundAgent();
			Assert.Empty(Phone.Messages);
			Assert.Null(ReadFile(TileMasterPage.LogFile));

			Phone.MaxActions = int.MaxValue;
			ScheduledActionService.Add(new OtherAction());
			decoupler.StartBackgroundAgent();
			Assert.Contains("Starting background agent\u0005BNS Error: An action with the name Tile updater already exists", ReadFile(TileMasterPage.LogFile));
		}

		[Fact]
		public void CreateTile_pins_a_secondary_tile_with_its_address_and_data()
		{
			decoupler.CreateTile(new Uri("/Empty.xaml?from=x", UriKind.Relative), new StandardTileData { Title = "t" });

			var tile = ShellTile.ActiveTiles.Last();
			Assert.Equal("/Empty.xaml?from=x", tile.NavigationUri.OriginalString);
			Assert.Equal("t", tile.Data.Title);
		}

		[Fact]
		public void Launchers_hand_their_fields_to_the_phone()
		{
			// Each launcher is checked against the task recorded at its call index, so the call
			// order here fixes the indexes below.
			decoupler.OpenConnectionSettings(TilesLib.ConnectionSettingsType.AirplaneMode);
			decoupler.SendMail("to", "cc", "bcc", "subject", "body");
			decoupler.OpenMarketplaceSearch(TilesLib.MarketplaceContentType.Music, "q");
			decoupler.Dial("name", "123");
			decoupler.SendSMS("123", "msg");
			decoupler.OpenWebsite(new Uri("http://127.0.0.1/"));

			Assert.Equal(Microsoft.Phone.Tasks.ConnectionSettingsType.AirplaneMode, ((ConnectionSettingsTask)Phone.Tasks[0]).ConnectionSettingsType);
			var mail = (EmailComposeTask)Phone.Tasks[1];
			Assert.Equal(new[] { "to", "cc", "bcc", "subject", "body" }, new[] { mail.To, mail.Cc, mail.Bcc, mail.Subject, mail.Body });
			var search = (MarketplaceSearchTask)Phone.Tasks[2];
			Assert.Equal((Microsoft.Phone.Tasks.MarketplaceContentType.Music, "q"), (search.ContentType, search.SearchTerms));
			var call = (PhoneCallTask)Phone.Tasks[3];
			Assert.Equal(("name", "123"), (call.DisplayName, call.PhoneNumber));
			var sms = (SmsComposeTask)Phone.Tasks[4];
			Assert.Equal(("123", "msg"), (sms.To, sms.Body));
			Assert.Equal("http://127.0.0.1/", ((WebBrowserTask)Phone.Tasks[5]).Uri.OriginalString);
		}

		[Fact]
		public void OpenMarketplace_reuses_one_task()
		{
			// Both calls must show the very same MarketplaceDetailTask instance.
			decoupler.OpenMarketplace();
			decoupler.OpenMarketplace();

			Assert.Same(Phone.Tasks[0], Phone.Tasks[1]);
			Assert.IsType<MarketplaceDetailTask>(Phone.Tasks[0]);
		}

		[Fact]
		public void Search_uses_the_search_task_for_Bing_and_the_browser_for_Google()
		{
			// Bing goes through SearchTask with the query as typed. Google goes to the browser
			// with the query form-encoded, so "a b&c" becomes q=a+b%26c.
			decoupler.Search(SearchEngine.Bing, "a b&c");
			decoupler.Search(SearchEngine.Google, "a b&c");

			Assert.Equal("a b&c", ((SearchTask)Phone.Tasks[0]).SearchQuery);
			Assert.Equal("http://www.google.com/search?q=a+b%26c", ((WebBrowserTask)Phone.Tasks[1]).Uri.AbsoluteUri);
		}

		[Fact]
		public void Choosers_give_the_contact_on_OK_and_nulls_on_cancel()
		{
			var answers = new List<(bool, string, string)>();
			// Results are queued before the calls, so the third chooser finds none and reports
			// (false, null, null). The answers are checked only after Host.Run has processed them.
			Phone.Results.Enqueue(new EmailResult { TaskResult = TaskResult.OK, DisplayName = "Ann", Email = "ann@mail.example" });
			decoupler.ChooseEmail((ok, name, address) => answers.Add((ok, name, address)));
			Phone.Results.Enqueue(new PhoneNumberResult { TaskResult = TaskResult.OK, DisplayName = "Bob", PhoneNumber = "555" });
			decoupler.ChoosePhoneNo((ok, name, number) => answers.Add((ok, name, number)));
			decoupler.ChooseEmail((ok, name, address) => answers.Add((ok, name, address)));
			Host.Run();

			Assert.Equal(new[] { (true, "Ann", "ann@mail.example"), (true, "Bob", "555"), (false, null, null) }, answers);
		}

		[Fact]
		public void SaveToMediaLibrary_saves_a_jpeg_of_the_pictures_size()
		{
			// A 7×5 PNG is written and must come back as a JPEG of the same size in the media
			// folder, under the given name.
			string file = Path.Combine(Path.GetTempPath(), "picture.png");
			using (var bitmap = new SKBitmap(7, 5))
			using (var stream = File.Create(file))
				bitmap.Encode(stream, SKEncodedImageFormat.Png, 100);

			decoupler.SaveToMediaLibrary(new BitmapImage(new Uri(file)), "saved.jpg");

			using (var codec = SKCodec.Create(Path.Combine(Phone.MediaFolder, "saved.jpg")))
				Assert.Equal((SKEncodedImageFormat.Jpeg, 7, 5), (codec.EncodedFormat, codec.Info.Width, codec.Info.Height));
			Assert.Equal("Picture saved!", Phone.Messages.Single());
		}

		[Fact]
		public void MessageBoxShow_returns_the_answer()
		{
			// The queued Cancel answers the first box, and the second, with nothing queued,
			// returns OK.
			Phone.Answers.Enqueue(MessageBoxResult.Cancel);

			Assert.Equal(MessageBoxResult.Cancel, decoupler.MessageBoxShow("m", "t", MessageBoxButton.OKCancel));
			Assert.Equal(MessageBoxResult.OK, decoupler.MessageBoxShow("m"));
		}

		[Fact]
		public void Exit_ends_the_app()
		{
			decoupler.Exit();

			Assert.True(Phone.Exited);
		}
	}
}
