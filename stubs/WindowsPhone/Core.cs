// Stand-in for Silverlight's property system, data binding, application object and dispatcher
// (System.Windows, System.Windows.Data, System.Windows.Threading). Renders nothing.
using System.Collections;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Data;
using System.Windows.Threading;

[assembly: InternalsVisibleTo("PhoneHost")]

namespace System.Windows
{
	public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

	public class DependencyPropertyChangedEventArgs : EventArgs
	{
		public object OldValue { get; internal set; }
		public object NewValue { get; internal set; }
	}

	public class PropertyMetadata
	{
		public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
		public PropertyMetadata(object defaultValue, PropertyChangedCallback callback) { DefaultValue = defaultValue; Callback = callback; }
		public object DefaultValue { get; }
		internal PropertyChangedCallback Callback { get; }
	}

	public class DependencyProperty
	{
		internal string Name;
		internal Type Type;
		internal PropertyMetadata Metadata;

		/// <summary>
		/// ownerType is ignored here; Silverlight records the property against its owner type.
		/// </summary>
		public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
		{
			return new DependencyProperty { Name = name, Type = propertyType, Metadata = metadata };
		}

		public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
		{
			return Register(name, propertyType, ownerType, metadata);
		}

		internal object Default => Metadata?.DefaultValue ?? (Type.IsValueType ? Activator.CreateInstance(Type) : null);
	}

	public class DependencyObject
	{
		readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
		internal readonly Dictionary<string, BindingExpression> Bindings = new Dictionary<string, BindingExpression>();
		/// <summary>Tells bindings whose source is this object that a property changed.</summary>
		internal event Action<string> ValueChanged;

		public object GetValue(DependencyProperty dp)
		{
			return values.TryGetValue(dp, out var v) ? v : InheritedValue(dp);
		}

		internal virtual object InheritedValue(DependencyProperty dp) => dp.Default;
		internal bool HasLocalValue(DependencyProperty dp) => values.ContainsKey(dp);

		/// <summary>
		/// There is no check of the value's type or of the calling thread. Silverlight throws for a
		/// value of the wrong type and for a call from a thread other than the UI thread.
		/// </summary>
		public void SetValue(DependencyProperty dp, object value)
		{
			object old = GetValue(dp);
			// A local value is stored beside any binding, which stays in place and can overwrite
			// it on its next refresh. In Silverlight, setting a local value removes a one-way
			// binding.
			values[dp] = value;
			if (Equals(old, value))
				return;
			dp.Metadata?.Callback?.Invoke(this, new DependencyPropertyChangedEventArgs { OldValue = old, NewValue = value });
			OnValueChanged(dp);
			ValueChanged?.Invoke(dp.Name);
			if (Bindings.TryGetValue(dp.Name, out var b) && b.PushesOnChange)
				b.UpdateSource();
		}

		internal virtual void OnValueChanged(DependencyProperty dp) { }

		public BindingExpression SetBinding(DependencyProperty dp, Binding binding) => SetBinding(dp.Name, binding);

		internal BindingExpression SetBinding(string property, Binding binding)
		{
			var expression = new BindingExpression(this, property, binding);
			Bindings[property] = expression;
			expression.Refresh();
			return expression;
		}

		public BindingExpression GetBindingExpression(DependencyProperty dp) => Bindings.TryGetValue(dp.Name, out var b) ? b : null;

		internal void RefreshBindings()
		{
			foreach (var b in new List<BindingExpression>(Bindings.Values))
				if (b.Binding.Source == null)
					b.Refresh();
		}
	}

	public struct Thickness
	{
		public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
		public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public double Left { get; set; }
		public double Top { get; set; }
		public double Right { get; set; }
		public double Bottom { get; set; }

		public static Thickness Parse(string s)
		{
			var n = Array.ConvertAll(s.Split(','), p => double.Parse(p, CultureInfo.InvariantCulture));
			return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
		}
	}

	public struct Size
	{
		public Size(double width, double height) { Width = width; Height = height; }
		public double Width { get; set; }
		public double Height { get; set; }
	}

	public struct Point
	{
		public Point(double x, double y) { X = x; Y = y; }
		public double X { get; set; }
		public double Y { get; set; }
	}

	public struct Duration
	{
		public Duration(TimeSpan timeSpan) { TimeSpan = timeSpan; }
		public TimeSpan TimeSpan { get; }
		public static implicit operator Duration(TimeSpan timeSpan) => new Duration(timeSpan);
		/// <summary>
		/// Reads time spans only; Automatic and Forever, which Silverlight's Duration also takes,
		/// throw a FormatException here.
		/// </summary>
		public static Duration Parse(string s) => new Duration(TimeSpan.Parse(s, CultureInfo.InvariantCulture));
	}

	public enum Visibility { Visible, Collapsed }

	public class RoutedEventArgs : EventArgs
	{
		public object OriginalSource { get; set; }
	}

	public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

	public class SizeChangedEventArgs : RoutedEventArgs
	{
		public SizeChangedEventArgs(Size newSize) { NewSize = newSize; }
		public Size NewSize { get; }
	}

	public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

	public class ApplicationUnhandledExceptionEventArgs : EventArgs
	{
		public ApplicationUnhandledExceptionEventArgs(Exception exception, bool handled) { ExceptionObject = exception; Handled = handled; }
		public Exception ExceptionObject { get; }
		public bool Handled { get; set; }
	}

	public class ResourceDictionary : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get => TryGetValue(key, out var v) ? v : null;
			set => base[key] = value;
		}
	}

	public class Application
	{
		public Application()
		{
			Current = this;
		}

		public static Application Current { get; private set; }
		public ResourceDictionary Resources { get; } = new ResourceDictionary();
		public IList ApplicationLifetimeObjects { get; } = new List<object>();
		public UIElement RootVisual { get; set; }
		public SilverlightHost Host { get; } = new SilverlightHost();
		public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

		/// <summary>Builds the element tree of an embedded view onto its code-behind object.</summary>
		public static void LoadComponent(object component, Uri resourceLocator)
		{
			string name = resourceLocator.OriginalString.Substring(resourceLocator.OriginalString.IndexOf(";component/") + 11);
			using (var stream = component.GetType().Assembly.GetManifestResourceStream(name))
				Xaml.XamlLoader.Load(component, System.Xml.Linq.XElement.Load(stream));
		}

		internal bool Report(Exception e)
		{
			var args = new ApplicationUnhandledExceptionEventArgs(e, false);
			UnhandledException?.Invoke(this, args);
			return args.Handled;
		}
	}

	public class SilverlightHost
	{
		public Settings Settings { get; } = new Settings();
	}

	public class Settings
	{
		public bool EnableFrameRateCounter { get; set; }
	}

	public class Deployment
	{
		public static Deployment Current { get; } = new Deployment();
		public Dispatcher Dispatcher => Dispatcher.UI;
	}
}

namespace System.Windows.Threading
{
	/// <summary>The UI thread's queue; the phone host runs it.</summary>
	public class Dispatcher
	{
		internal static readonly Dispatcher UI = new Dispatcher();
		static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
		static readonly List<(TimeSpan Due, Action Action)> timers = new List<(TimeSpan, Action)>();
		/// <summary>
		/// The phone's clock here is virtual. It moves only as Run passes time or reaches a timer,
		/// never with the wall clock, so a five-second delay falls due only once Run calls have
		/// passed five seconds in all.
		/// </summary>
		static TimeSpan now;

		/// <summary>
		/// Returns nothing, where Silverlight's BeginInvoke returns a DispatcherOperation.
		/// </summary>
		public void BeginInvoke(Action a) => queue.Enqueue(a);

		/// <summary>Runs the action once the phone's clock has passed the delay.</summary>
		internal void BeginInvoke(Action a, TimeSpan delay) => timers.Add((now + delay, a));

		/// <summary>Brings an await that began on the UI thread back to it, as the phone's UI thread does.</summary>
		sealed class Context : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => queue.Enqueue(() => d(state));
		}

		/// <summary>Runs what is queued, and what falls due while the clock passes the given time; an exception
		/// goes to Application.UnhandledException, and one that stays unhandled ends the app, as on the phone.</summary>
		public static void Run(TimeSpan pass = default)
		{
			var previous = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(new Context());
			try { RunQueued(now + pass); }
			finally { SynchronizationContext.SetSynchronizationContext(previous); }
		}

		static void RunQueued(TimeSpan until)
		{
			while (!WindowsPhone.Phone.Exited)
			{
				if (!queue.TryDequeue(out var a))
				{
					var next = timers.Where(t => t.Due <= until).OrderBy(t => t.Due).FirstOrDefault();
					if (next.Action == null) break;
					timers.Remove(next);
					now = next.Due;
					a = next.Action;
				}
				try { a(); }
				catch (Exception e)
				{
					if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
					bool handled = false;
					try { handled = Application.Current != null && Application.Current.Report(e); }
					catch (Exception) { }
					if (!handled)
						WindowsPhone.Phone.End("unhandled " + e);
				}
			}
			if (until > now) now = until;
		}

		internal static void Clear()
		{
			queue.Clear();
			timers.Clear();
		}
	}
}

namespace System.Windows.Data
{
	public enum BindingMode { OneWay, TwoWay, OneTime }
	public enum UpdateSourceTrigger { Default, PropertyChanged, Explicit }

	public class Binding
	{
		public Binding() { }
		public Binding(string path) { Path = new PropertyPath(path); }
		public PropertyPath Path { get; set; }
		public object Source { get; set; }
		public BindingMode Mode { get; set; }
		public UpdateSourceTrigger UpdateSourceTrigger { get; set; }
	}

	/// <summary>Keeps a target property equal to the value at the end of the binding's path, following
	/// property changes along the way; two-way bindings write the target back.</summary>
	public class BindingExpression
	{
		readonly DependencyObject target;
		readonly string property;
		readonly List<Action> unhook = new List<Action>();
		bool updating;

		internal BindingExpression(DependencyObject target, string property, Binding binding)
		{
			this.target = target;
			this.property = property;
			Binding = binding;
		}

		internal Binding Binding { get; }
		/// <summary>
		/// Pushes on every change of the target, where Silverlight's TextBox.Text, with the default
		/// trigger, writes back only on losing focus.
		/// </summary>
		internal bool PushesOnChange => Binding.Mode == BindingMode.TwoWay && Binding.UpdateSourceTrigger != UpdateSourceTrigger.Explicit && !updating;
		/// <summary>
		/// Only dotted property names are followed. An indexer step such as Items[0], which
		/// Silverlight paths accept, finds no property and yields null.
		/// </summary>
		string[] Steps => string.IsNullOrEmpty(Binding.Path?.Path) ? new string[0] : Binding.Path.Path.Split('.');
		object Root => Binding.Source ?? (target as FrameworkElement)?.DataContext;

		/// <summary>Walks the path to the object that holds its last step, watching each object for changes.</summary>
		object Owner(bool watch)
		{
			object o = Root;
			var steps = Steps;
			for (int i = 0; o != null; i++)
			{
				if (watch) Watch(o, steps.Length == 0 ? null : steps[i]);
				if (i >= steps.Length - 1) break;
				o = o.GetType().GetProperty(steps[i])?.GetValue(o);
			}
			return o;
		}

		/// <summary>Refreshes when the object's property on the path changes.</summary>
		void Watch(object o, string step)
		{
			// Watches are set whatever the mode, so a OneTime binding keeps refreshing like a
			// OneWay one, where Silverlight reads a OneTime source just once.
			Action<string> changed = p => { if (string.IsNullOrEmpty(p) || p == step) Refresh(); };
			if (o is INotifyPropertyChanged npc)
			{
				PropertyChangedEventHandler h = (s, e) => changed(e.PropertyName);
				npc.PropertyChanged += h;
				unhook.Add(() => npc.PropertyChanged -= h);
			}
			else if (o is DependencyObject d)
			{
				Action<string> h = changed;
				d.ValueChanged += h;
				unhook.Add(() => d.ValueChanged -= h);
			}
		}

		internal void Unhook()
		{
			unhook.ForEach(u => u());
			unhook.Clear();
		}

		internal void Refresh()
		{
			Unhook();
			object value;
			try
			{
				object owner = Owner(true);
				var steps = Steps;
				value = steps.Length == 0 ? Root : owner?.GetType().GetProperty(steps[steps.Length - 1])?.GetValue(owner);
			}
			catch (TargetInvocationException)
			{
				return; // as in Silverlight, a getter that throws leaves the target as it is
			}
			var prop = target.GetType().GetProperty(property);
			updating = true;
			try { prop?.SetValue(target, Xaml.XamlLoader.Convert(value, prop.PropertyType)); }
			finally { updating = false; }
		}

		public void UpdateSource()
		{
			object owner = Owner(false);
			var steps = Steps;
			var sourceProp = steps.Length == 0 ? null : owner?.GetType().GetProperty(steps[steps.Length - 1]);
			if (sourceProp == null || !sourceProp.CanWrite) return;
			updating = true;
			try { sourceProp.SetValue(owner, Xaml.XamlLoader.Convert(target.GetType().GetProperty(property).GetValue(target), sourceProp.PropertyType)); }
			finally { updating = false; }
		}
	}
}

namespace System.Windows
{
	public class PropertyPath
	{
		public PropertyPath(string path) { Path = path; }
		public PropertyPath(DependencyProperty property) { Property = property; Path = property.Name; }
		public string Path { get; }
		internal DependencyProperty Property { get; }
	}
}
