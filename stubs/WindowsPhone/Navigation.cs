// Stand-in for the phone's frame, pages and application service (Microsoft.Phone.Controls,
// System.Windows.Navigation, Microsoft.Phone.Shell), the toolkit's gestures and Coding4Fun's ColorPicker.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
	/// <summary>
	/// Only New and Back exist here; Silverlight's NavigationMode also has Forward and Refresh.
	/// </summary>
	public enum NavigationMode { New, Back }

	public class NavigationEventArgs : EventArgs
	{
		public NavigationEventArgs(object content, Uri uri, NavigationMode mode) { Content = content; Uri = uri; NavigationMode = mode; }
		public object Content { get; }
		public Uri Uri { get; }
		public NavigationMode NavigationMode { get; }
	}

	public class NavigatingCancelEventArgs : EventArgs
	{
		public NavigatingCancelEventArgs(Uri uri, NavigationMode mode, bool isCancelable) { Uri = uri; NavigationMode = mode; IsCancelable = isCancelable; }
		public Uri Uri { get; }
		public NavigationMode NavigationMode { get; }
		public bool IsCancelable { get; }
		public bool Cancel { get; set; }
	}

	public class NavigationFailedEventArgs : EventArgs
	{
		public NavigationFailedEventArgs(Uri uri) { Uri = uri; }
		public Uri Uri { get; }
	}

	public class NavigationContext
	{
		public NavigationContext(Uri uri)
		{
			string s = uri.OriginalString;
			int q = s.IndexOf('?');
			QueryString = q < 0 ? new Dictionary<string, string>() : s.Substring(q + 1).Split('&').Select(p => p.Split('='))
				.ToDictionary(p => Uri.UnescapeDataString(p[0]), p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : "");
		}

		public IDictionary<string, string> QueryString { get; }
	}

	public class NavigationService
	{
		readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;
		internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame) { this.frame = frame; }
		public bool CanGoBack => frame.CanGoBack;
		public void GoBack() => frame.GoBack();
		public bool Navigate(Uri source) => frame.Navigate(source);
	}
}

namespace System.Windows.Controls
{
	public class Page : UserControl
	{
		internal Uri Address;
		public NavigationService NavigationService { get; internal set; }
		public NavigationContext NavigationContext { get; internal set; }
		protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
		protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }
		protected virtual void OnNavigatingFrom(NavigatingCancelEventArgs e) { }
		internal void NavigatedTo(NavigationEventArgs e) => OnNavigatedTo(e);
		internal void NavigatedFrom(NavigationEventArgs e) => OnNavigatedFrom(e);
		internal void NavigatingFrom(NavigatingCancelEventArgs e) => OnNavigatingFrom(e);
	}
}

namespace Microsoft.Phone.Controls
{
	public class PhoneApplicationPage : Page
	{
		public ApplicationBar ApplicationBar { get; set; }
	}

	public class ObscuredEventArgs : EventArgs { }

	/// <summary>Shows one page at a time; navigations run on the dispatcher, as on the phone.</summary>
	public class PhoneApplicationFrame : ContentControl
	{
		readonly Stack<Page> backStack = new Stack<Page>();

		public Uri Source { get; private set; }
		public bool CanGoBack => backStack.Count > 0;
		public event EventHandler<NavigationEventArgs> Navigated;
		public event EventHandler<NavigationFailedEventArgs> NavigationFailed;
		public event EventHandler<ObscuredEventArgs> Obscured;
		public event EventHandler Unobscured;

		public bool Navigate(Uri source)
		{
			Dispatcher.UI.BeginInvoke(() => Go(source, NavigationMode.New));
			return true;
		}

		public void GoBack()
		{
			if (!CanGoBack) throw new InvalidOperationException("No entries in the back stack.");
			Dispatcher.UI.BeginInvoke(() => Go(backStack.Peek().Address, NavigationMode.Back));
		}

		void Go(Uri uri, NavigationMode mode)
		{
			var old = Content as Page;
			var navigating = new NavigatingCancelEventArgs(uri, mode, true);
			old?.NavigatingFrom(navigating);
			if (navigating.Cancel) return;
			var page = mode == NavigationMode.Back ? backStack.Pop() : Create(uri);
			if (page == null)
			{
				NavigationFailed?.Invoke(this, new NavigationFailedEventArgs(uri));
				return;
			}
			var args = new NavigationEventArgs(page, uri, mode);
			old?.NavigatedFrom(args);
			old?.RaiseUnloaded();
			if (old != null && mode == NavigationMode.New) backStack.Push(old);
			else old?.Discard();
			page.Address = uri;
			page.NavigationService = new NavigationService(this);
			page.NavigationContext = new NavigationContext(uri);
			Content = page;
			Source = uri;
			Navigated?.Invoke(this, args);
			page.NavigatedTo(args);
			page.RaiseLoaded();
		}

		/// <summary>The page whose view is the address's .xaml, as its x:Class names it.</summary>
		static Page Create(Uri uri)
		{
			var assembly = Application.Current.GetType().Assembly;
			using (var stream = assembly.GetManifestResourceStream(uri.OriginalString.Split('?')[0].TrimStart('/')))
			{
				if (stream == null) return null;
				var type = assembly.GetType((string)XElement.Load(stream).Attribute(XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml")));
				return (Page)Activator.CreateInstance(type);
			}
		}
	}

	public class GestureEventArgs : EventArgs { }

	public class DragDeltaGestureEventArgs : GestureEventArgs
	{
		public double HorizontalChange { get; set; }
		public double VerticalChange { get; set; }
	}

	public class PinchStartedGestureEventArgs : GestureEventArgs
	{
		readonly Point[] touches;
		public PinchStartedGestureEventArgs(Point first, Point second) { touches = new[] { first, second }; }
		/// <summary>
		/// relativeTo is ignored and the stored point is returned as given, where the toolkit gives
		/// the touch position relative to that element.
		/// </summary>
		public Point GetPosition(UIElement relativeTo, int index) => touches[index];
	}

	public class PinchGestureEventArgs : GestureEventArgs
	{
		public double TotalAngleDelta { get; set; }
		public double DistanceRatio { get; set; }
	}

	public class GestureListener : DependencyObject
	{
		public event EventHandler<GestureEventArgs> DoubleTap;
		public event EventHandler<DragDeltaGestureEventArgs> DragDelta;
		public event EventHandler<PinchStartedGestureEventArgs> PinchStarted;
		public event EventHandler<PinchGestureEventArgs> PinchDelta;
	}

	public static class GestureService
	{
		static readonly DependencyProperty GestureListenerProperty = DependencyProperty.RegisterAttached("GestureListener", typeof(GestureListener), typeof(GestureService), null);
		public static GestureListener GetGestureListener(DependencyObject o) => (GestureListener)o.GetValue(GestureListenerProperty);
		public static void SetGestureListener(DependencyObject o, GestureListener value) => o.SetValue(GestureListenerProperty, value);
	}
}

namespace Microsoft.Phone.Shell
{
	public class LaunchingEventArgs : EventArgs { }
	public class ClosingEventArgs : EventArgs { }
	public class DeactivatedEventArgs : EventArgs { }

	public class ActivatedEventArgs : EventArgs
	{
		public ActivatedEventArgs(bool isApplicationInstancePreserved) { IsApplicationInstancePreserved = isApplicationInstancePreserved; }
		public bool IsApplicationInstancePreserved { get; }
	}

	public enum IdleDetectionMode { Enabled, Disabled }

	/// <summary>The app's lifecycle events, which the host raises, and the state kept over a tombstone.</summary>
	public class PhoneApplicationService
	{
		public PhoneApplicationService() { Current = this; }
		public static PhoneApplicationService Current { get; private set; }
		/// <summary>
		/// An in-memory dictionary that takes any value. The phone serializes State when the app is
		/// deactivated, so a value that can't be serialized fails there but not here.
		/// </summary>
		public IDictionary<string, object> State { get; } = new Dictionary<string, object>();
		public IdleDetectionMode UserIdleDetectionMode { get; set; }
		public event EventHandler<LaunchingEventArgs> Launching;
		public event EventHandler<ActivatedEventArgs> Activated;
		public event EventHandler<DeactivatedEventArgs> Deactivated;
		public event EventHandler<ClosingEventArgs> Closing;
	}

	public class ApplicationBar
	{
		public IList Buttons { get; } = new List<object>();
		public IList MenuItems { get; } = new List<object>();
	}

	public class ApplicationBarMenuItem
	{
		public string Text { get; set; }
		public event EventHandler Click;
	}

	public class ApplicationBarIconButton : ApplicationBarMenuItem { }
}

namespace Coding4Fun.Phone.Controls
{
	public class ColorPicker : Control
	{
		public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(ColorPicker), null);
		public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
	}
}
