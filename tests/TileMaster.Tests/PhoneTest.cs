using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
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

		protected T Named<T>(string name) => (T)Host.Page.FindName(name);

		/// <summary>The elements a list made for its items.</summary>
		protected static List<FrameworkElement> Items(ItemsControl list) => PhoneHost.Host.Elements(list).Where(e => e.Parent == list).ToList();

		/// <summary>Taps the button that shows the text.</summary>
		protected void Tap(string text) => Host.Click(Host.Find<ButtonBase>(b => (string)b.Content == text));

		/// <summary>Creates a tile of the kind through the main page's menu.</summary>
		protected void Create(string kind) => Tap(kind);

		protected void Drag(double x) => Host.Raise(Named<Grid>("LayoutRoot"), "ManipulationDelta",
			new ManipulationDeltaEventArgs { DeltaManipulation = new ManipulationDelta { Translation = new Point(x, 0) } });

		protected void Release(double velocity, bool run = true) => Host.Raise(Named<Grid>("LayoutRoot"), "ManipulationCompleted",
			new ManipulationCompletedEventArgs { FinalVelocities = new ManipulationVelocities { LinearVelocity = new Point(velocity, 0) } }, run);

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
