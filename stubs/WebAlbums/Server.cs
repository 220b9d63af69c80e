// Stand-in for the web album service: an Atom feed (/feed) of the pictures in a folder, and the pictures (/photos/<name>).
using System.Net;
using System.Xml.Linq;

namespace Stubs
{
	public class WebAlbumsServer : Listener
	{
		static readonly XNamespace atom = "http://www.w3.org/2005/Atom";
		readonly string folder;

		public WebAlbumsServer(string address, string folder) : base(address) { this.folder = folder; }

		protected override void Answer(HttpListenerRequest request, HttpListenerResponse response)
		{
			string path = request.Url.AbsolutePath;
			string picture = Path.Combine(folder, Path.GetFileName(Uri.UnescapeDataString(path)));
			if (path == "/feed")
			{
				response.ContentType = "application/atom+xml";
				// Only titles and content links are written; the Atom format also requires id and
				// updated elements on the feed and on each entry.
				new XDocument(new XElement(atom + "feed", new XElement(atom + "title", Path.GetFileName(folder)),
					Directory.GetFiles(folder).Order().Select(f => new XElement(atom + "entry", new XElement(atom + "title", Path.GetFileName(f)),
						new XElement(atom + "content", new XAttribute("type", "image/jpeg"), new XAttribute("src", Address + "photos/" + Uri.EscapeDataString(Path.GetFileName(f)))))))).Save(response.OutputStream);
			}
			else if (path.StartsWith("/photos/") && File.Exists(picture))
				using (var file = File.OpenRead(picture))
					file.CopyTo(response.OutputStream);
			else
				response.StatusCode = 404;
		}
	}
}
