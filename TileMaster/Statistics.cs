using System;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using Microsoft.Phone.Info;
using Microsoft.Phone.Marketplace;
using TileMaster.AnalyticsService;

namespace TileMaster
{
	/// <summary>Reports each launch to the analytics service.</summary>
	public class Statistics
	{
		const string LaunchesKey = "Launches";

		/// <summary>Sends the app, licence, device and launch count; the answer, or the error, is taken and nothing shown.</summary>
		public void ReportUsage()
		{
			var settings = IsolatedStorageSettings.ApplicationSettings;
			int launches = (settings.Contains(LaunchesKey) ? (int)settings[LaunchesKey] : 0) + 1;
			settings[LaunchesKey] = launches;

			XElement app = XDocument.Load("Properties/WMAppManifest.xml").Descendants("App").First();
			XDocument config = XDocument.Load("ServiceReferences.ClientConfig");
			XElement binding = config.Descendants("binding").First();
			var client = new AnalyticsServiceContractClient(
				new BasicHttpBinding { MaxBufferSize = (int)binding.Attribute("maxBufferSize"), MaxReceivedMessageSize = (long)binding.Attribute("maxReceivedMessageSize") },
				new EndpointAddress((string)config.Descendants("endpoint").First().Attribute("address")));
			client.LogItemCompleted += (s, e) => client.Abort();
			client.LogItemAsync((string)app.Attribute("Title"), (string)app.Attribute("Version"),
				new LicenseInformation().IsTrial() ? "Trial" : "Full",
				Convert.ToBase64String((byte[])DeviceExtendedProperties.GetValue("DeviceUniqueId")),
				(string)DeviceExtendedProperties.GetValue("DeviceName"),
				RegionInfo.CurrentRegion.Name, DeviceStatus.IsKeyboardPresent, launches.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>The app's hidden strings stay as they are: the table behind them is not part of this project.</summary>
		public string DecodeString(string s) => s;
	}
}
