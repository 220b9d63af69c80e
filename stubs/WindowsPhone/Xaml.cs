// Stand-in for Silverlight's XAML reader: builds a view's element tree at run time from the embedded .xaml.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Xml.Linq;

namespace System.Windows.Xaml
{
	internal class XamlLoader
	{
		const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";
		const string PresentationNs = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
		static readonly string[] PresentationNamespaces = { "System.Windows", "System.Windows.Controls", "System.Windows.Shapes", "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Media.Imaging" };
		static readonly Dictionary<XName, Type> types = new Dictionary<XName, Type>();

		readonly object component;
		readonly Dictionary<string, object> names = new Dictionary<string, object>();
		readonly List<object> building = new List<object>();
		FrameworkElement scope;

		XamlLoader(object component) { this.component = component; }

		public static void Load(object component, XElement root)
		{
			var loader = new XamlLoader(component);
			loader.ScopeAt(component);
			loader.Fill(component, root);
		}

		public static DependencyObject LoadTemplate(DataTemplate template)
		{
			var loader = new XamlLoader(template.Component);
			return (DependencyObject)loader.Create(template.Xml, loader.ScopeAt);
		}

		/// <summary>The root of what is loaded holds the names registered while loading it.</summary>
		void ScopeAt(object root)
		{
			scope = root as FrameworkElement;
			if (scope != null) scope.NameScope = names;
		}

		object Create(XElement e, Action<object> created = null)
		{
			Type type = Resolve(e.Name);
			if (type == typeof(string) || type.IsPrimitive)
				return FromString(e.Value, type);
			object o = Activator.CreateInstance(type);
			created?.Invoke(o);
			Fill(o, e);
			return o;
		}

		static Type Resolve(XName name, bool required = true)
		{
			if (types.TryGetValue(name, out var t)) return t;
			string ns = name.NamespaceName;
			var candidates = ns == PresentationNs ? PresentationNamespaces : new[] { ns.Substring(ns.IndexOf(':') + 1).Split(';')[0] };
			t = candidates.SelectMany(n => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(n + "." + name.LocalName))).FirstOrDefault(x => x != null)
				?? (required ? throw new NotSupportedException("No type for " + name) : null);
			return types[name] = t;
		}

		void Fill(object o, XElement e)
		{
			if (o is DataTemplate template)
			{
				template.Xml = e.Elements().First();
				template.Component = component;
				return;
			}
			if (o is Storyboard storyboard)
				storyboard.Scope = scope;
			building.Add(o);
			foreach (var a in e.Attributes().Where(a => !a.IsNamespaceDeclaration))
				SetAttribute(o, e, a);
			foreach (var child in e.Elements())
			{
				int dot = child.Name.LocalName.IndexOf('.');
				if (dot < 0)
					AddContent(o, Create(child), (string)child.Attribute(XName.Get("Key", XamlNs)));
				else
					SetPropertyElement(o, child, Resolve(XName.Get(child.Name.LocalName.Substring(0, dot), child.Name.NamespaceName)), child.Name.LocalName.Substring(dot + 1));
			}
			building.RemoveAt(building.Count - 1);
		}

		void SetAttribute(object o, XElement e, XAttribute a)
		{
			if (a.Name.NamespaceName == XamlNs)
			{
				if (a.Name.LocalName == "Name") Register(o, a.Value);
				return;
			}
			string name = a.Name.LocalName;
			if (name == "Name") Register(o, a.Value);
			int dot = name.IndexOf('.');
			if (dot > 0)
			{
				var owner = Resolve(XName.Get(name.Substring(0, dot), a.Name.NamespaceName == "" ? e.Name.NamespaceName : a.Name.NamespaceName), false);
				var setter = owner?.GetMethod("Set" + name.Substring(dot + 1), BindingFlags.Static | BindingFlags.Public);
				if (setter != null && Value(a.Value, setter.GetParameters()[1].ParameterType, out var attached))
					setter.Invoke(null, new[] { o, attached });
				return;
			}
			var evt = o.GetType().GetEvent(name);
			if (evt != null)
			{
				var method = component.GetType().GetMethod(a.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				evt.AddEventHandler(o, Delegate.CreateDelegate(evt.EventHandlerType, component, method));
				return;
			}
			var prop = o.GetType().GetProperty(name);
			// Silverlight's parser rejects an attribute naming a member the type lacks; here an
			// unknown or read-only property is skipped without error.
			if (prop == null || !prop.CanWrite)
				return;
			if (a.Value.StartsWith("{Binding"))
				((DependencyObject)o).SetBinding(name, ParseBinding(a.Value));
			else if (Value(a.Value, prop.PropertyType, out var value))
				prop.SetValue(o, value);
		}

		void Register(object o, string name)
		{
			names[name] = o;
			if (o is FrameworkElement fe) fe.Name = name;
		}

		/// <summary>Turns an attribute's text into a value; false for a resource that is not there.</summary>
		bool Value(string text, Type type, out object value)
		{
			value = null;
			if (text.StartsWith("{StaticResource "))
			{
				string key = text.Substring(16).TrimEnd('}').Trim();
				var dictionary = building.OfType<FrameworkElement>().Select(f => f.Resources).Reverse().Append(Application.Current?.Resources)
					.FirstOrDefault(d => d != null && d.ContainsKey(key));
				// A missing StaticResource throws in Silverlight; here the attribute is just left
				// unset.
				if (dictionary == null) return false;
				value = dictionary[key];
				return true;
			}
			value = FromString(text, type);
			return true;
		}

		static Binding ParseBinding(string text)
		{
			var binding = new Binding();
			foreach (var part in text.Substring(8).TrimEnd('}').Split(',').Select(p => p.Trim()).Where(p => p != ""))
			{
				var kv = part.Split('=');
				// Only Path, Mode and UpdateSourceTrigger are read; other binding settings such as
				// Converter or ElementName are dropped, which Silverlight would apply.
				if (kv.Length == 1 || kv[0] == "Path") binding.Path = new PropertyPath(kv[kv.Length - 1]);
				else if (kv[0] == "Mode") binding.Mode = Enum.Parse<BindingMode>(kv[1]);
				else if (kv[0] == "UpdateSourceTrigger") binding.UpdateSourceTrigger = Enum.Parse<UpdateSourceTrigger>(kv[1]);
			}
			return binding;
		}

		void SetPropertyElement(object o, XElement e, Type owner, string name)
		{
			var children = e.Elements().ToList();
			if (!owner.IsInstanceOfType(o))
			{
				owner.GetMethod("Set" + name, BindingFlags.Static | BindingFlags.Public)?.Invoke(null, new[] { o, Create(children[0]) });
				return;
			}
			var prop = o.GetType().GetProperty(name);
			if (prop == null) return;
			var current = prop.GetValue(o);
			if (current is IDictionary || (current is IList && !prop.CanWrite))
				children.ForEach(c => AddContent(current, Create(c), (string)c.Attribute(XName.Get("Key", XamlNs))));
			else
				prop.SetValue(o, Create(children[0]));
		}

		static void AddContent(object o, object child, string key)
		{
			if (o is IDictionary dictionary) { dictionary[key] = child; return; }
			if (o is IList list) { list.Add(child); return; }
			var prop = new[] { "Children", "Items", "Content", "Child" }.Select(n => o.GetType().GetProperty(n)).First(p => p != null);
			if (prop.GetValue(o) is IList items && prop.Name != "Content") items.Add(child);
			else prop.SetValue(o, child);
		}

		/// <summary>Converts a value to the type a property takes, as XAML and bindings do.</summary>
		internal static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value)) return value;
			return FromString(System.Convert.ToString(value, CultureInfo.InvariantCulture), type);
		}

		static object FromString(string s, Type type)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			if (type == typeof(string) || type == typeof(object)) return s;
			if (type.IsEnum) return Enum.Parse(type, s);
			if (type == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
			if (type.IsPrimitive) return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
			for (var t = type; t != null; t = t.BaseType)
			{
				var parse = t.GetMethod("Parse", BindingFlags.Static | BindingFlags.Public | BindingFlags.DeclaredOnly, new[] { typeof(string) });
				if (parse != null) return parse.Invoke(null, new object[] { s });
			}
			return Activator.CreateInstance(type, s);
		}
	}
}
