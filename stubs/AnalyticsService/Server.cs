// Stand-in for the app's analytics web service: answers the SOAP LogItem call of IAnalyticsServiceContract over
// HTTP, keeps each item it got, and answers with an AnalyticResponse made from it.
using System.Net;
using System.Xml.Linq;

namespace Stubs
{
	public class AnalyticsServer : Listener
	{
		static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/", service = "http://tempuri.org/",
			data = "http://schemas.datacontract.org/2004/07/WP7Analytics.Service";

		public AnalyticsServer(string address) : base(address) { }

		/// <summary>The items got, each by its field names.</summary>
		public List<Dictionary<string, string>> Items { get; } = new List<Dictionary<string, string>>();

		protected override void Answer(HttpListenerRequest request, HttpListenerResponse response)
		{
			var item = XDocument.Load(request.InputStream).Descendants(service + "LogItem").Single().Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
			lock (Items)
				Items.Add(item);
			Console.WriteLine("LogItem " + string.Join(", ", item.Select(kv => kv.Key + "=" + kv.Value)));
			response.ContentType = "text/xml; charset=utf-8";
			new XDocument(new XElement(soap + "Envelope", new XElement(soap + "Body", new XElement(service + "LogItemResponse",
				new XElement(service + "LogItemResult", new XAttribute(XNamespace.Xmlns + "a", data),
					new XElement(data + "AdNetwork", item["region"]),
					new XElement(data + "Successeded", item.Values.All(v => v != "")),
					new XElement(data + "Working", true)))))).Save(response.OutputStream);
		}
	}
}
