using System.IO.IsolatedStorage;
using PhoneHost;
using WindowsPhone;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TileMaster.Tests
{
	/// <summary>Each test starts on a phone as new.</summary>
	public abstract class PhoneTest
	{
		protected readonly Host Host = new Host();

		protected PhoneTest()
		{
			Phone.Reset();
		}

		protected static string ReadFile(string name)
		{
			using (var store = IsolatedStorageFile.GetUserStoreForApplication())
			{
				if (!store.FileExists(name)) return null;
				using (var reader = new StreamReader(store.OpenFile(name, FileMode.Open)))
					return reader.ReadToEnd();
			}
		}
	}
}
