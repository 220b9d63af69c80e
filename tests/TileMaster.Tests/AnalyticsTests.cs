/*
 * Checks the report the app sends at launch to the analytics service named in its
 * ServiceReferences.ClientConfig. A local AnalyticsServer listens at that endpoint and the host is
 * launched, then the fields of the logged items are checked. Other tests check that a launch with
 * no server still reaches MainPage, and that the client raises LogItemCompleted with the server's
 * answer.
 */
using System.ServiceModel;
using System.Xml.Linq;
using Stubs;
using TileMaster.AnalyticsService;
using Xunit;

namespace TileMaster.Tests
{
	public class AnalyticsTests : PhoneTest
	{
		/// <summary>The service where the app's ServiceReferences.ClientConfig points.</summary>
		static string Endpoint => (string)XDocument.Load(Path.Combine(PhoneHost.Host.InstallFolder, "ServiceReferences.ClientConfig")).Descendants("endpoint").Single().Attribute("address");

		[Fact]
		public void Each_launch_reports_the_app_licence_device_and_launch_count()
		{
			// Resolving "/" against the configured address keeps only its scheme, host and port,
			// so the server listens at the root of that address.
			var server = new AnalyticsServer(new Uri(new Uri(Endpoint), "/").ToString());
			server.Start();
			try
			{
				Host.Launch();
				Host.Launch();
				Assert.True(SpinWait.SpinUntil(() => server.Items.Count == 2, 10000));
			}
			finally { server.Stop(); }

			// This is the second launch's report, so sessions reads 2, and the licence reads
			// Trial, matching Phone.Trial's default.
			var item = server.Items[1];
			Assert.Equal(("TileMaster", "1.0.0.0", "Trial", "2", "false"), (item["appTitle"], item["version"], item["licence"], item["sessions"], item["qwerty"]));
			Assert.Equal(Convert.ToBase64String((byte[])Microsoft.Phone.Info.DeviceExtendedProperties.GetValue("DeviceUniqueId")), item["deviceUniqueID"]);
			Assert.Equal(Environment.MachineName, item["deviceModel"]);
		}

		[Fact]
		public void A_launch_with_the_service_down_still_opens_the_main_page()
		{
			Host.Launch();
			Thread.Sleep(200);
			Host.Run();

			Assert.IsType<MainPage>(Host.Page);
			Assert.False(WindowsPhone.Phone.Exited);
		}

		[Fact]
		public void The_client_gets_the_services_answer_in_LogItemCompleted()
		{
			var server = new AnalyticsServer(new Uri(new Uri(Endpoint), "/").ToString());
			server.Start();
			var client = new AnalyticsServiceContractClient(new BasicHttpBinding(), new EndpointAddress(Endpoint));
			var answered = new TaskCompletionSource<LogItemCompletedEventArgs>();
			client.LogItemCompleted += (s, e) => answered.SetResult(e);
			try
			{
				client.LogItemAsync("t", "v", "Full", "id", "model", "NL", true, "3");
				Assert.True(answered.Task.Wait(10000));
			}
			finally { server.Stop(); }

			var answer = answered.Task.Result.Result;
			Assert.Equal(("NL", true, true), (answer.AdNetwork, answer.Successeded, answer.Working));
		}
	}
}
