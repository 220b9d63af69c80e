// Stand-in for the phone's services (Microsoft.Phone.Tasks, .Scheduler, .Shell tiles, .Info, .Marketplace,
// Microsoft.Devices, XNA's Game and MediaLibrary, IsolatedStorageSettings, MessageBox, imaging, MVVM Light's
// DispatcherHelper), each doing its work on this machine; `Phone` holds the device's state for the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using SkiaSharp;

namespace WindowsPhone
{
	/// <summary>The device: what it showed, the answers queued for it, and its switches.</summary>
	public static class Phone
	{
		public static readonly List<object> Tasks = new List<object>();
		public static readonly List<string> Messages = new List<string>();
		public static readonly Queue<MessageBoxResult> Answers = new Queue<MessageBoxResult>();
		public static readonly Queue<TaskEventArgs> Results = new Queue<TaskEventArgs>();
		internal static readonly Dictionary<string, ScheduledAction> Actions = new Dictionary<string, ScheduledAction>();
		internal static readonly List<ShellTile> Tiles = new List<ShellTile> { new ShellTile(new Uri("/", UriKind.Relative), null) };
		public static bool AgentsDisabled { get; set; }
		public static int MaxActions { get; set; } = int.MaxValue;
		public static bool Trial { get; set; } = true;
		public static bool LightOn { get; internal set; }
		public static bool Exited { get; private set; }
		public static string MediaFolder { get; set; } = Path.Combine(Path.GetTempPath(), "PhoneMediaLibrary");

		/// <summary>A phone as new: empty store, no tiles but the app's own, nothing shown or queued.</summary>
		public static void Reset()
		{
			using (var store = IsolatedStorageFile.GetUserStoreForApplication())
				store.Remove();
			IsolatedStorageSettings.settings = null;
			Tasks.Clear(); Messages.Clear(); Answers.Clear(); Results.Clear(); Actions.Clear(); Tiles.Clear();
			Tiles.Add(new ShellTile(new Uri("/", UriKind.Relative), null));
			AgentsDisabled = false; MaxActions = int.MaxValue; Trial = true; LightOn = false;
			Started();
		}

		public static void Started()
		{
			Exited = false;
			Dispatcher.Clear();
		}

		internal static void End(string why)
		{
			Console.WriteLine("app ended: " + why);
			Exited = true;
			Dispatcher.Clear();
		}

		internal static void Launch(object task)
		{
			Tasks.Add(task);
			Console.WriteLine("task " + task.GetType().Name + ": " + string.Join(", ", task.GetType().GetProperties().Select(p => p.Name + "=" + p.GetValue(task))));
		}
	}
}

namespace System.Windows
{
	public enum MessageBoxButton { OK, OKCancel }
	public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2 }

	public static class MessageBox
	{
		public static MessageBoxResult Show(string messageBoxText) => Show(messageBoxText, "", MessageBoxButton.OK);

		public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
		{
			WindowsPhone.Phone.Messages.Add(messageBoxText);
			Console.WriteLine("message box [" + caption + "] " + messageBoxText + " (" + button + ")");
			// The real box waits for the user; here the first answer queued in Phone.Answers comes
			// back at once, or OK when none is queued, even for OKCancel.
			return WindowsPhone.Phone.Answers.Count > 0 ? WindowsPhone.Phone.Answers.Dequeue() : MessageBoxResult.OK;
		}
	}
}

namespace System.IO.IsolatedStorage
{
	/// <summary>The app's settings, kept in a file of its isolated store.</summary>
	public sealed class IsolatedStorageSettings
	{
		const string FileName = "__ApplicationSettings";
		internal static IsolatedStorageSettings settings;
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static IsolatedStorageSettings ApplicationSettings => settings ??= Load();

		static IsolatedStorageSettings Load()
		{
			var s = new IsolatedStorageSettings();
			using (var store = IsolatedStorageFile.GetUserStoreForApplication())
			{
				if (!store.FileExists(FileName)) return s;
				using (var stream = store.OpenFile(FileName, FileMode.Open))
					foreach (var kv in (Dictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(stream))
						s.values.Add(kv.Key, kv.Value);
			}
			return s;
		}

		public bool Contains(string key) => values.ContainsKey(key);

		public void Add(string key, object value)
		{
			values.Add(key, value);
			// Here each Add and indexer set writes the whole dictionary to the store at once; the
			// phone's settings are written on Save or when the app closes.
			Save();
		}

		public object this[string key]
		{
			get => values[key];
			set { values[key] = value; Save(); }
		}

		public void Save()
		{
			using (var store = IsolatedStorageFile.GetUserStoreForApplication())
			using (var stream = store.CreateFile(FileName))
				new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, values);
		}
	}
}

namespace Microsoft.Phone.Tasks
{
	public enum TaskResult { None, OK, Cancel }
	public enum ConnectionSettingsType { WiFi, Bluetooth, Cellular, AirplaneMode }
	public enum MarketplaceContentType { Applications = 1, Music = 2 }

	public class TaskEventArgs : EventArgs
	{
		public TaskResult TaskResult { get; set; }
	}

	public class EmailResult : TaskEventArgs
	{
		public string Email { get; set; }
		public string DisplayName { get; set; }
	}

	public class PhoneNumberResult : TaskEventArgs
	{
		public string PhoneNumber { get; set; }
		public string DisplayName { get; set; }
	}

	public class PhotoResult : TaskEventArgs
	{
		public Stream ChosenPhoto { get; set; }
	}

	/// <summary>A launcher: hands its fields to the phone.</summary>
	public abstract class Launcher
	{
		/// <summary>
		/// The real launcher leaves for another app; this one only records the task in Phone.Tasks
		/// and prints its properties.
		/// </summary>
		public void Show() => WindowsPhone.Phone.Launch(this);
	}

	/// <summary>A chooser: completes on the dispatcher with the result queued for it, else Cancel.</summary>
	public abstract class ChooserBase<T> where T : TaskEventArgs, new()
	{
		public event EventHandler<T> Completed;

		public void Show()
		{
			WindowsPhone.Phone.Launch(this);
			var results = WindowsPhone.Phone.Results;
			// The real chooser opens a system screen for the user. Here the next queued result is
			// taken only when it has this chooser's type, else a new Cancel result is used, and
			// Completed is raised later on the dispatcher.
			T result = results.Count > 0 && results.Peek() is T ? (T)results.Dequeue() : new T { TaskResult = TaskResult.Cancel };
			Dispatcher.UI.BeginInvoke(() => Completed?.Invoke(this, result));
		}
	}

	public class EmailAddressChooserTask : ChooserBase<EmailResult> { }
	public class PhoneNumberChooserTask : ChooserBase<PhoneNumberResult> { }
	public class PhotoChooserTask : ChooserBase<PhotoResult> { }

	public class ConnectionSettingsTask : Launcher
	{
		public ConnectionSettingsType ConnectionSettingsType { get; set; }
	}

	public class EmailComposeTask : Launcher
	{
		public string To { get; set; }
		public string Cc { get; set; }
		public string Bcc { get; set; }
		public string Subject { get; set; }
		public string Body { get; set; }
	}

	public class MarketplaceDetailTask : Launcher { }
	public class MarketplaceReviewTask : Launcher { }

	public class MarketplaceSearchTask : Launcher
	{
		public MarketplaceContentType ContentType { get; set; }
		public string SearchTerms { get; set; }
	}

	public class PhoneCallTask : Launcher
	{
		public string DisplayName { get; set; }
		public string PhoneNumber { get; set; }
	}

	public class SearchTask : Launcher
	{
		public string SearchQuery { get; set; }
	}

	public class WebBrowserTask : Launcher
	{
		public Uri Uri { get; set; }
	}

	public class SmsComposeTask : Launcher
	{
		public string To { get; set; }
		public string Body { get; set; }
	}
}

namespace Microsoft.Phone.Scheduler
{
	public abstract class ScheduledAction
	{
		protected ScheduledAction(string name) { Name = name; }
		public string Name { get; }
	}

	public abstract class ScheduledTask : ScheduledAction
	{
		protected ScheduledTask(string name) : base(name) { }
		public string Description { get; set; }
	}

	public class PeriodicTask : ScheduledTask
	{
		public PeriodicTask(string name) : base(name) { }
	}

	public class SchedulerServiceException : Exception
	{
		public SchedulerServiceException(string message) : base(message) { }
	}

	/// <summary>The phone's registry of background actions, by name.</summary>
	public static class ScheduledActionService
	{
		public static ScheduledAction Find(string name) => WindowsPhone.Phone.Actions.TryGetValue(name, out var a) ? a : null;

		public static void Remove(string name)
		{
			if (!WindowsPhone.Phone.Actions.Remove(name))
				throw new InvalidOperationException("BNS Error: The action does not exist");
		}

		public static void Add(ScheduledAction action)
		{
			var actions = WindowsPhone.Phone.Actions;
			if (WindowsPhone.Phone.AgentsDisabled)
				throw new InvalidOperationException("BNS Error: The action is disabled");
			if (actions.Values.Count(a => a.GetType() == action.GetType()) >= WindowsPhone.Phone.MaxActions)
				throw new InvalidOperationException("BNS Error: The maximum number of ScheduledActions of this type have already been added.");
			if (actions.ContainsKey(action.Name))
				throw new InvalidOperationException("BNS Error: An action with the name " + action.Name + " already exists");
			actions.Add(action.Name, action);
		}
	}
}

namespace Microsoft.Phone.Shell
{
	public class StandardTileData
	{
		public string Title { get; set; }
		public Uri BackgroundImage { get; set; }
	}

	public class ShellTile
	{
		internal ShellTile(Uri uri, StandardTileData data) { NavigationUri = uri; Data = data; }
		public Uri NavigationUri { get; }
		/// <summary>What the tile shows.</summary>
		public StandardTileData Data { get; }
		public static IEnumerable<ShellTile> ActiveTiles => WindowsPhone.Phone.Tiles;

		public static void Create(Uri navigationUri, StandardTileData initialData)
		{
			if (WindowsPhone.Phone.Tiles.Any(t => t.NavigationUri.OriginalString == navigationUri.OriginalString))
				throw new InvalidOperationException("Tiles can only be created once for an address");
			// On the phone, creating a tile sends the user to the start screen and deactivates the
			// app; here the tile is only added to Phone.Tiles.
			WindowsPhone.Phone.Tiles.Add(new ShellTile(navigationUri, initialData));
			Console.WriteLine("tile pinned: " + navigationUri + " " + initialData.Title + " " + initialData.BackgroundImage);
		}
	}
}

namespace Microsoft.Phone.Info
{
	public static class DeviceExtendedProperties
	{
		public static object GetValue(string propertyName)
		{
			switch (propertyName)
			{
				// The phone gives a 20-byte id of the device; here it is the SHA-1 of the host's
				// machine name, also 20 bytes and the same on every run there.
				case "DeviceUniqueId": return SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
				case "DeviceName": return Environment.MachineName;
				default: throw new ArgumentOutOfRangeException(nameof(propertyName));
			}
		}
	}

	public static class DeviceStatus
	{
		/// <summary>The stand-in phone has no hardware keyboard.</summary>
		public static bool IsKeyboardPresent => false;
	}
}

namespace Microsoft.Phone.Marketplace
{
	/// <summary>The marketplace's licence: trial unless a test says otherwise.</summary>
	public class LicenseInformation
	{
		public bool IsTrial() => WindowsPhone.Phone.Trial;
	}
}

namespace Microsoft.Devices
{
	public enum FlashMode { On = 1, Off = 2 }

	/// <summary>The camera's light, a device: the stand-in records whether it is on.</summary>
	public class PhotoCamera
	{
		public FlashMode FlashMode
		{
			get => WindowsPhone.Phone.LightOn ? FlashMode.On : FlashMode.Off;
			set => WindowsPhone.Phone.LightOn = value == FlashMode.On;
		}
	}
}

namespace Microsoft.Xna.Framework
{
	public class Game
	{
		/// <summary>
		/// Instead of closing the app, this marks Phone.Exited and calls Dispatcher.Clear; the
		/// process keeps running.
		/// </summary>
		public void Exit() => WindowsPhone.Phone.End("Game.Exit");
	}
}

namespace Microsoft.Xna.Framework.Media
{
	public class Picture
	{
		internal Picture(string name) { Name = name; }
		public string Name { get; }
	}

	/// <summary>The phone's pictures: a folder of the host's.</summary>
	public class MediaLibrary : IDisposable
	{
		public Picture SavePicture(string name, Stream source)
		{
			Directory.CreateDirectory(WindowsPhone.Phone.MediaFolder);
			using (var file = File.Create(Path.Combine(WindowsPhone.Phone.MediaFolder, name)))
				source.CopyTo(file);
			return new Picture(name);
		}

		public void Dispose() { }
	}
}

namespace System.Windows.Media.Imaging
{
	public abstract class BitmapSource : ImageSource
	{
		SKBitmap bitmap;
		/// <summary>
		/// The real image loads in the background and reports zero pixels until done; here the
		/// bytes are read and decoded on first use of Bitmap, blocking on HTTP.
		/// </summary>
		internal SKBitmap Bitmap => bitmap ??= SKBitmap.Decode(Read());
		internal virtual byte[] Read() => null;
		public int PixelWidth => Bitmap.Width;
		public int PixelHeight => Bitmap.Height;
		internal void Keep(SKBitmap b) => bitmap = b;
	}

	/// <summary>A picture loaded from its address: http on this machine, the isolated store, or a file
	/// (relative ones in the app's install folder).</summary>
	public class BitmapImage : BitmapSource
	{
		public BitmapImage(Uri uriSource) { UriSource = uriSource; }
		public Uri UriSource { get; set; }

		internal override byte[] Read()
		{
			if (UriSource.IsAbsoluteUri && UriSource.Scheme.StartsWith("http"))
				using (var client = new HttpClient())
					return client.GetByteArrayAsync(UriSource).Result;
			if (UriSource.IsAbsoluteUri && UriSource.Scheme == "isostore")
				using (var store = IsolatedStorageFile.GetUserStoreForApplication())
				using (var stream = store.OpenFile(UriSource.AbsolutePath.TrimStart('/'), FileMode.Open))
				using (var copy = new MemoryStream())
				{
					stream.CopyTo(copy);
					return copy.ToArray();
				}
			return File.ReadAllBytes(UriSource.IsAbsoluteUri ? UriSource.LocalPath : UriSource.OriginalString.TrimStart('/'));
		}
	}

	public class WriteableBitmap : BitmapSource
	{
		public WriteableBitmap(BitmapSource source) { Keep(source.Bitmap.Copy()); }
	}

	public static class Extensions
	{
		public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
		{
			using (var sized = bitmap.Bitmap.Resize(new SKImageInfo(targetWidth, targetHeight), SKSamplingOptions.Default))
				sized.Encode(targetStream, SKEncodedImageFormat.Jpeg, quality);
		}
	}
}

namespace System.Net
{
	public static class HttpUtility
	{
		public static string UrlEncode(string url) => System.Web.HttpUtility.UrlEncode(url);
	}
}

namespace GalaSoft.MvvmLight.Threading
{
	public static class DispatcherHelper
	{
		public static Dispatcher UIDispatcher { get; private set; }
		public static void Initialize() => UIDispatcher = Deployment.Current.Dispatcher;
	}
}
