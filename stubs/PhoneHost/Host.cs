// The stand-in phone's host: installs and starts the app, raises its lifecycle events, runs its dispatcher and
// hands the user's input to its elements. Tests start the app through it too.
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using TileMaster;
using WindowsPhone;

namespace PhoneHost
{
	public class Host
	{
		const BindingFlags AnyStatic = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		public App App { get; private set; }
		public PhoneApplicationFrame Frame => App.RootFrame;
		public PhoneApplicationPage Page => (PhoneApplicationPage)Frame.Content;

		/// <summary>The app's install folder: its build output, with the manifest and the service settings.</summary>
		public static string InstallFolder => Path.GetDirectoryName(typeof(App).Assembly.Location);

		/// <summary>Starts the app as a new process and opens the page at the address, or the manifest's first page.</summary>
		public Host Launch(string address = null)
		{
			NewProcess();
			Raise(PhoneApplicationService.Current, "Launching", new LaunchingEventArgs());
			string first = "/" + (string)XDocument.Load(Path.Combine(InstallFolder, "Properties/WMAppManifest.xml")).Descendants("DefaultTask").First().Attribute("NavigationPage");
			Frame.Navigate(new Uri(address ?? first, UriKind.Relative));
			Pass(1);
			return this;
		}

		/// <summary>What a new process has: the app's static state as new, and a new App.</summary>
		void NewProcess()
		{
			Phone.Started();
			Directory.SetCurrentDirectory(InstallFolder);
			foreach (var type in typeof(App).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
			{
				foreach (var field in type.GetFields(AnyStatic).Where(f => !f.IsLiteral && !f.IsInitOnly && f.DeclaringType == type))
					field.SetValue(null, null);
				if (type.TypeInitializer != null)
					Rerun(type.TypeInitializer);
			}
			App = new App();
		}

		/// <summary>Runs a static constructor again, which reflection's own Invoke does only once.</summary>
		static void Rerun(ConstructorInfo typeInitializer)
		{
			var method = new DynamicMethod("cctor", null, null, typeInitializer.Module, true);
			var il = method.GetILGenerator();
			il.Emit(OpCodes.Call, typeInitializer);
			il.Emit(OpCodes.Ret);
			method.Invoke(null, null);
		}

		public void Run() => Dispatcher.Run();

		/// <summary>Lets time pass on the phone, so that animations end.</summary>
		public void Pass(double seconds) => Dispatcher.Run(TimeSpan.FromSeconds(seconds));

		/// <summary>Runs the dispatcher until the condition holds, for work that ends on other threads (10 s at most).</summary>
		public bool RunUntil(Func<bool> condition)
		{
			for (var end = DateTime.Now.AddSeconds(10); DateTime.Now < end; Thread.Sleep(20))
			{
				Run();
				if (condition()) return true;
			}
			return false;
		}

		public void Deactivate() => Raise(PhoneApplicationService.Current, "Deactivated", new DeactivatedEventArgs());

		/// <summary>Brings the app back; after a tombstone it is a new process that gets the saved state and its last page.</summary>
		public void Activate(bool tombstoned)
		{
			if (tombstoned)
			{
				var state = PhoneApplicationService.Current.State.ToList();
				var page = Frame.Source;
				NewProcess();
				state.ForEach(kv => PhoneApplicationService.Current.State.Add(kv));
				Raise(PhoneApplicationService.Current, "Activated", new ActivatedEventArgs(false));
				Frame.Navigate(page);
			}
			else
				Raise(PhoneApplicationService.Current, "Activated", new ActivatedEventArgs(true));
			Run();
		}

		public void Close() => Raise(PhoneApplicationService.Current, "Closing", new ClosingEventArgs());

		/// <summary>The user's input: raises the element's event on the UI thread, as the phone does.</summary>
		public void Raise(object element, string name, EventArgs args, bool run = true)
		{
			FieldInfo field = null;
			for (var t = element.GetType(); field == null && t != null; t = t.BaseType)
				field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
			var handler = (Delegate)field.GetValue(element);
			if (handler != null)
				Dispatcher.UI.BeginInvoke(() => handler.DynamicInvoke(element, args));
			if (run) Run();
		}

		public void Click(ButtonBase button)
		{
			Dispatcher.UI.BeginInvoke(() => typeof(ButtonBase).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, null));
			Run();
		}

		/// <summary>The element and all below it.</summary>
		public static IEnumerable<FrameworkElement> Elements(FrameworkElement root) =>
			new[] { root }.Concat(root.Kids.SelectMany(Elements));

		public T Find<T>(Func<T, bool> which = null) where T : FrameworkElement =>
			Elements(Page).OfType<T>().First(e => which == null || which(e));

		/// <summary>The page as text: each shown element with its name and text.</summary>
		public string Screen()
		{
			var screen = new StringBuilder();
			Print(Page, 0, screen);
			return screen.ToString();
		}

		static void Print(FrameworkElement e, int depth, StringBuilder screen)
		{
			if (e.Visibility == Visibility.Collapsed) return;
			string text = e is TextBlock t ? t.Text : e is TextBox b ? b.Text : (e as ContentControl)?.Content as string;
			screen.AppendLine(new string(' ', 2 * depth) + e.GetType().Name + (e.Name == null ? "" : " " + e.Name) + (text == null ? "" : ": " + text));
			foreach (var kid in e.Kids)
				Print(kid, depth + 1, screen);
		}
	}
}
