// A small HTTP server on this machine, for the stand-in services.
using System.Net;

namespace Stubs
{
	public abstract class Listener
	{
		readonly HttpListener listener = new HttpListener();

		/// <summary>Listens at the address, e.g. http://127.0.0.1:50631/.</summary>
		protected Listener(string address)
		{
			Address = address;
			listener.Prefixes.Add(address);
		}

		public string Address { get; }

		public Listener Start()
		{
			listener.Start();
			Task.Run(async () =>
			{
				while (listener.IsListening)
				{
					var context = await listener.GetContextAsync();
					Answer(context.Request, context.Response);
					context.Response.Close();
				}
			});
			return this;
		}

		public void Stop() => listener.Close();

		protected abstract void Answer(HttpListenerRequest request, HttpListenerResponse response);
	}
}
