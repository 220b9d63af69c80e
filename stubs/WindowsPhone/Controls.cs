// Stand-in for Silverlight's elements and controls (System.Windows, System.Windows.Controls,
// System.Windows.Shapes, System.Windows.Input, System.Windows.Media): element trees, values and events; no drawing.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;


namespace System.Windows
{
	public class UIElement : DependencyObject
	{
		/// <summary>
		/// Opacity, Visibility and RenderTransform are plain properties here with no dependency
		/// property behind them, where Silverlight makes them dependency properties.
		/// </summary>
		public double Opacity { get; set; } = 1;
		public Visibility Visibility { get; set; }
		public Transform RenderTransform { get; set; }
		public event MouseEventHandler MouseEnter;
		public event MouseEventHandler MouseLeave;
		public event MouseButtonEventHandler MouseLeftButtonDown;
		public event MouseButtonEventHandler MouseLeftButtonUp;
		public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;
		public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;
		public event EventHandler<GestureEventArgs> Hold;

		/// <summary>
		/// Does nothing here; Silverlight measures and arranges the element tree.
		/// </summary>
		public void UpdateLayout() { }
	}

	public class FrameworkElement : UIElement
	{
		public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), null);
		internal Dictionary<string, object> NameScope;
		DependencyObject parent;

		public string Name { get; set; }
		public double Width { get; set; } = double.NaN;
		public double Height { get; set; } = double.NaN;
		public Thickness Margin { get; set; }
		public ResourceDictionary Resources { get; } = new ResourceDictionary();
		public object DataContext { get => GetValue(DataContextProperty); set => SetValue(DataContextProperty, value); }
		public event RoutedEventHandler Loaded;
		public event RoutedEventHandler Unloaded;
		public event SizeChangedEventHandler SizeChanged;

		public DependencyObject Parent
		{
			get => parent;
			internal set
			{
				parent = value;
				if (!HasLocalValue(DataContextProperty)) RefreshTree(this);
			}
		}

		/// <summary>The elements directly below this one.</summary>
		internal virtual IEnumerable<FrameworkElement> Kids => Enumerable.Empty<FrameworkElement>();

		public object FindName(string name)
		{
			if (NameScope != null && NameScope.TryGetValue(name, out var found))
				return found;
			return (Parent as FrameworkElement)?.FindName(name);
		}

		internal override object InheritedValue(DependencyProperty dp)
		{
			return dp == DataContextProperty && Parent != null ? Parent.GetValue(dp) : base.InheritedValue(dp);
		}

		internal override void OnValueChanged(DependencyProperty dp)
		{
			if (dp == DataContextProperty)
				RefreshTree(this);
		}

		static void RefreshTree(FrameworkElement e)
		{
			e.RefreshBindings();
			foreach (var kid in e.Kids.ToList())
				if (!kid.HasLocalValue(DataContextProperty))
					RefreshTree(kid);
		}

		/// <summary>A page left by Back is gone: its bindings let go of their sources.</summary>
		internal void Discard()
		{
			foreach (var b in Bindings.Values) b.Unhook();
			foreach (var kid in Kids) kid.Discard();
		}

		internal void RaiseLoaded() => Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
		internal void RaiseUnloaded() => Unloaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
	}

	public class DataTemplate
	{
		internal System.Xml.Linq.XElement Xml;
		internal object Component;

		public DependencyObject LoadContent() => Xaml.XamlLoader.LoadTemplate(this);
	}
}

namespace System.Windows.Input
{
	public class MouseEventArgs : RoutedEventArgs { }
	public class MouseButtonEventArgs : MouseEventArgs { }
	public delegate void MouseEventHandler(object sender, MouseEventArgs e);
	public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
	public class GestureEventArgs : RoutedEventArgs { }

	public class ManipulationDelta
	{
		public Point Translation { get; set; }
	}

	public class ManipulationDeltaEventArgs : RoutedEventArgs
	{
		public ManipulationDelta DeltaManipulation { get; set; }
	}

	public class ManipulationVelocities
	{
		public Point LinearVelocity { get; set; }
	}

	public class ManipulationCompletedEventArgs : RoutedEventArgs
	{
		public ManipulationVelocities FinalVelocities { get; set; }
	}
}

namespace System.Windows.Controls
{
	public class UIElementCollection : Collection<UIElement>
	{
		readonly FrameworkElement owner;
		internal UIElementCollection(FrameworkElement owner) { this.owner = owner; }

		protected override void InsertItem(int index, UIElement item)
		{
			base.InsertItem(index, item);
			if (item is FrameworkElement e) e.Parent = owner;
		}

		protected override void RemoveItem(int index)
		{
			if (this[index] is FrameworkElement e) e.Parent = null;
			base.RemoveItem(index);
		}
	}

	public class Panel : FrameworkElement
	{
		public Panel() { Children = new UIElementCollection(this); }
		public UIElementCollection Children { get; }
		public Brush Background { get; set; }
		internal override IEnumerable<FrameworkElement> Kids => Children.OfType<FrameworkElement>();
	}

	public class Grid : Panel { }
	public class StackPanel : Panel { }

	public class Control : FrameworkElement
	{
		public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Control), null);
		public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
	}

	public class ContentControl : Control
	{
		object content;
		public object Content
		{
			get => content;
			set
			{
				if (content is FrameworkElement old) old.Parent = null;
				content = value;
				if (value is FrameworkElement e) e.Parent = this;
			}
		}

		internal override IEnumerable<FrameworkElement> Kids => Content is FrameworkElement e ? new[] { e } : Enumerable.Empty<FrameworkElement>();
	}

	public class UserControl : ContentControl { }

	public class ButtonBase : ContentControl
	{
		public event RoutedEventHandler Click;
		public ICommand Command { get; set; }
		public object CommandParameter { get; set; }

		protected virtual void OnClick()
		{
			Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
			if (Command != null && Command.CanExecute(CommandParameter))
				Command.Execute(CommandParameter);
		}
	}

	public class Button : ButtonBase { }

	public class HyperlinkButton : ButtonBase
	{
		public Uri NavigateUri { get; set; }

		protected override void OnClick()
		{
			base.OnClick();
			if (NavigateUri != null)
				(Application.Current.RootVisual as Microsoft.Phone.Controls.PhoneApplicationFrame)?.Navigate(NavigateUri);
		}
	}

	public class ToggleButton : ButtonBase
	{
		public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton), new PropertyMetadata(false));
		public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }

		protected override void OnClick()
		{
			IsChecked = IsChecked != true;
			base.OnClick();
		}
	}

	public class CheckBox : ToggleButton { }

	public class TextBlock : FrameworkElement
	{
		/// <summary>
		/// A plain property here with no TextProperty, where Silverlight's TextBlock.Text is a
		/// dependency property.
		/// </summary>
		public string Text { get; set; }
	}

	public class TextBox : Control
	{
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), null);
		public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
	}

	public class Image : FrameworkElement
	{
		public ImageSource Source { get; set; }
	}

	/// <summary>Makes one element per item from the item template, with the item as its data context.</summary>
	public class ItemsControl : Control
	{
		IEnumerable itemsSource;
		internal readonly List<FrameworkElement> Containers = new List<FrameworkElement>();

		public List<object> Items { get; } = new List<object>();
		public DataTemplate ItemTemplate { get; set; }

		public IEnumerable ItemsSource
		{
			get => itemsSource;
			set
			{
				if (itemsSource is INotifyCollectionChanged old) old.CollectionChanged -= SourceChanged;
				itemsSource = value;
				if (value is INotifyCollectionChanged now) now.CollectionChanged += SourceChanged;
				SourceChanged(null, null);
			}
		}

		/// <summary>
		/// Any change, of whatever kind, discards every item element and builds them all again, so
		/// state held in an old element is lost. Silverlight adds and removes only the elements the
		/// change touches.
		/// </summary>
		void SourceChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			Containers.ForEach(c => c.Parent = null);
			Containers.Clear();
			Items.Clear();
			if (itemsSource == null) return;
			Items.AddRange(itemsSource.Cast<object>());
			foreach (var item in Items)
			{
				var container = ItemTemplate?.LoadContent() as FrameworkElement ?? new TextBlock { Text = Convert.ToString(item, CultureInfo.InvariantCulture) };
				Containers.Add(container);
				container.Parent = this;
				container.DataContext = item;
				container.RaiseLoaded();
			}
		}

		internal override IEnumerable<FrameworkElement> Kids => Containers;
	}

	public class SelectionChangedEventArgs : RoutedEventArgs { }

	public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

	public class ListBox : ItemsControl
	{
		/// <summary>
		/// The arguments carry no added or removed items, unlike Silverlight's
		/// SelectionChangedEventArgs.
		/// </summary>
		public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(ListBox),
			new PropertyMetadata(null, (d, e) => ((ListBox)d).SelectionChanged?.Invoke(d, new SelectionChangedEventArgs())));

		public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
		public event SelectionChangedEventHandler SelectionChanged;

		/// <summary>The item last scrolled into view.</summary>
		public object ScrolledTo { get; private set; }

		/// <summary>
		/// Only records the item and nothing scrolls, where Silverlight scrolls the list to show
		/// it.
		/// </summary>
		public void ScrollIntoView(object item) => ScrolledTo = item;
	}
}

namespace System.Windows.Shapes
{
	public class Rectangle : FrameworkElement
	{
		public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Media.Brush), typeof(Rectangle), null);
		public Media.Brush Fill { get => (Media.Brush)GetValue(FillProperty); set => SetValue(FillProperty, value); }
	}
}

namespace System.Windows.Media
{
	public struct Color
	{
		public byte A { get; set; }
		public byte R { get; set; }
		public byte G { get; set; }
		public byte B { get; set; }

		public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };

		public static Color Parse(string s)
		{
			// Only Transparent and hex are read, and the hex is always taken as AARRGGBB: #FF0000
			// gives A 0, R 255, a transparent red. Silverlight's XAML reads six digits as opaque
			// and also takes colour names such as Red, which throw here.
			uint v = s == "Transparent" ? 0 : uint.Parse(s.TrimStart('#'), NumberStyles.HexNumber);
			return FromArgb((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
		}

		public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
	}

	public abstract class Brush : DependencyObject
	{
		public static Brush Parse(string s) => new SolidColorBrush(Color.Parse(s));
	}

	public class SolidColorBrush : Brush
	{
		public SolidColorBrush(Color color) { Color = color; }
		public Color Color { get; set; }
	}

	public abstract class ImageSource : DependencyObject
	{
		public static ImageSource Parse(string s) => new Imaging.BitmapImage(new Uri(s, UriKind.RelativeOrAbsolute));
	}

	public abstract class Transform : DependencyObject { }

	public class TranslateTransform : Transform
	{
		public double X { get; set; }
		public double Y { get; set; }
	}

	public class CompositeTransform : Transform
	{
		public double TranslateX { get; set; }
		public double TranslateY { get; set; }
		public double ScaleX { get; set; } = 1;
		public double ScaleY { get; set; } = 1;
		public double Rotation { get; set; }
		public double CenterX { get; set; }
		public double CenterY { get; set; }
	}
}
