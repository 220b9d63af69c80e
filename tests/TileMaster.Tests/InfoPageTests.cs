/*
 * Covers the info page: its log list, the feedback and log-report mails, log clearing and rating,
 * all reached through its hyperlink and application bar menu items. Errors written through
 * MainViewModel.LogError go into the log file that the page lists, mails and deletes.
 */
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using TilesLib;
using WindowsPhone;
using Xunit;

namespace TileMaster.Tests
{
	public class InfoPageTests : PhoneTest
	{
		void Menu(string text) => Host.Raise(Host.Page.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>().Single(m => m.Text == text), "Click", EventArgs.Empty);

		void Log(params string[] messages)
		{
			foreach (var message in messages)
				MainViewModel.LogError("type", new Exception(message));
		}

		[Fact]
		public void Logged_errors_are_listed_in_the_order_written()
		{
			Host.Launch();
			Log("first", "second");
			Host.Launch("/InfoPage.xaml");

			var items = Named<ListBox>("LogListBox").Items.Cast<LogItem>().ToList();
			Assert.Equal(new[] { "first", "second" }, items.Select(i => i.Msg));
			Assert.Equal("type", items[0].Type);
			Assert.True(DateTime.TryParse(items[0].Date, out _));
		}

		[Fact]
		public void Send_feedback_mails_the_manifests_title_and_author_and_the_device_id()
		{
			Host.Launch("/InfoPage.xaml");
			Host.Click(Host.Find<HyperlinkButton>());

			var mail = (EmailComposeTask)Phone.Tasks.Single();
			// The subject is the manifest's title and author followed by a trailing space. The
			// body ends with the device's unique id in Base64.
			Assert.Equal("TileMaster TileMaster ", mail.Subject);
			Assert.Equal("description:\n---DeviceInfo---\n" + Convert.ToBase64String((byte[])Microsoft.Phone.Info.DeviceExtendedProperties.GetValue("DeviceUniqueId")), mail.Body);
		}

		[Fact]
		public void Report_log_mails_the_log_or_says_there_is_none()
		{
			Host.Launch("/InfoPage.xaml");
			// A missing log file and an empty one both give the same "no error to report" message.
			// Only after an error is logged does a mail go out, with its body starting with the
			// log text.
			Menu("report log");
			using (var store = IsolatedStorageFile.GetUserStoreForApplication())
				store.CreateFile(TileMasterPage.LogFile).Dispose();
			Menu("report log");
			Assert.Equal(new[] { "no error to report", "no error to report" }, Phone.Messages);

			Log("failed");
			Menu("report log");
			var mail = (EmailComposeTask)Phone.Tasks.Single();
			Assert.Equal(("support@mail.example", "TileMaster TileMaster support@mail.example"), (mail.To, mail.Subject));
			Assert.StartsWith(ReadFile(TileMasterPage.LogFile), mail.Body);
		}

		[Fact]
		public void Clear_log_deletes_the_log_after_OK_only()
		{
			Host.Launch();
			Log("failed");
			Host.Launch("/InfoPage.xaml");

			// Cancel keeps the log. The next call, with no queued answer, deletes the log and
			// empties the list. A third call still shows a message, making three in all.
			Phone.Answers.Enqueue(MessageBoxResult.Cancel);
			Menu("clear log");
			Assert.NotNull(ReadFile(TileMasterPage.LogFile));

			Menu("clear log");
			Assert.Null(ReadFile(TileMasterPage.LogFile));
			Assert.Null(Named<ListBox>("LogListBox").ItemsSource);
			Menu("clear log");
			Assert.Equal(3, Phone.Messages.Count);
		}

		[Fact]
		public void Rate_opens_the_marketplace_review()
		{
			Host.Launch("/InfoPage.xaml");
			Menu("rate");

			Assert.IsType<MarketplaceReviewTask>(Phone.Tasks.Single());
		}
	}
}
