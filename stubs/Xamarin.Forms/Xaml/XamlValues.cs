// Stand-in for Xamarin.Forms.Xaml (not served here): the loader's types and values: xmlns to types, markup
// extensions ({Binding}, {StaticResource}, {x:Static}, the app's own IMarkupExtension classes) and string conversion.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
	sealed partial class XamlLoader
	{
		// An attribute's text: a markup extension "{...}" is evaluated, "{}..." is literal text.
		object Evaluate(string text, XElement element, List<object> ancestors)
		{
			if (text.StartsWith("{}"))
				return text.Substring(2);
			return text.StartsWith("{") ? ProvideMarkup(text, element, ancestors) : text;
		}

		object ProvideMarkup(string text, XElement element, List<object> ancestors)
		{
			string body = text.Trim();
			if (!body.EndsWith("}"))
				throw new InvalidOperationException("unclosed markup extension " + text);
			body = body.Substring(1, body.Length - 2).Trim();
			int space = body.IndexOfAny(new[] { ' ', '\t', '\r', '\n' });
			string name = space < 0 ? body : body.Substring(0, space);
			var positional = new List<string>();
			var named = new List<KeyValuePair<string, string>>();
			foreach (string arg in SplitArguments(space < 0 ? "" : body.Substring(space + 1)))
			{
				int eq = TopLevelIndexOf(arg, '=');
				if (eq < 0)
					positional.Add(arg.Trim());
				else
					named.Add(new KeyValuePair<string, string>(arg.Substring(0, eq).Trim(), arg.Substring(eq + 1).Trim()));
			}
			Func<string, object> value = v => v.StartsWith("'") && v.EndsWith("'") && v.Length > 1 ? v.Substring(1, v.Length - 2) : Evaluate(v, element, ancestors);
			Func<string, string> arg0 = key => named.Where(p => p.Key == key).Select(p => (string)value(p.Value)).FirstOrDefault();

			int colon = name.IndexOf(':');
			XNamespace ns = colon < 0 ? element.GetDefaultNamespace() : element.GetNamespaceOfPrefix(name.Substring(0, colon));
			string local = name.Substring(colon + 1);
			if (ns == XNs && local == "Static")
				return StaticMember(element, positional.Single());
			if (ns == XNs && local == "Null")
				return null;
			if (ns == FormsNs && local == "StaticResource")
				return FindResource(positional.FirstOrDefault() ?? arg0("Key"), ancestors);
			if (ns == FormsNs && local == "Binding")
			{
				var binding = new Binding(positional.FirstOrDefault() ?? ".");
				foreach (var pair in named)
				{
					object v = value(pair.Value);
					if (pair.Key == "Mode")
						v = Enum.Parse(typeof(BindingMode), (string)v, true);
					SetMember(binding, pair.Key, v);
				}
				return binding;
			}
			Type type = ResolveExtension(element, ns, local);
			object extension = Activator.CreateInstance(type);
			if (positional.Count > 0)
			{
				var content = type.GetCustomAttribute<ContentPropertyAttribute>(true);
				if (content == null)
					throw new InvalidOperationException(type.Name + " takes no positional argument");
				SetMember(extension, content.Name, positional[0]);
			}
			foreach (var pair in named)
				SetMember(extension, pair.Key, value(pair.Value));
			// Extensions get null as their service provider here, whereas the Xamarin.Forms loader
			// passes an IServiceProvider from which they can get services such as
			// IProvideValueTarget.
			return ((IMarkupExtension)extension).ProvideValue(null);
		}

		static void SetMember(object obj, string name, object value)
		{
			PropertyInfo property = FindProperty(obj.GetType(), name) ?? throw new InvalidOperationException(obj.GetType().Name + " has no property " + name);
			property.SetValue(obj, Coerce(value, property.PropertyType, obj.GetType()));
		}

		// Splits "a, b={X y, z}, c='p,q'" at the commas outside braces and quotes.
		static IEnumerable<string> SplitArguments(string text)
		{
			var current = new StringBuilder();
			int depth = 0;
			bool quoted = false;
			foreach (char c in text)
			{
				if (c == '\'' && depth == 0)
					quoted = !quoted;
				else if (!quoted && c == '{')
					depth++;
				else if (!quoted && c == '}')
					depth--;
				else if (!quoted && depth == 0 && c == ',')
				{
					yield return current.ToString();
					current.Clear();
					continue;
				}
				current.Append(c);
			}
			if (current.ToString().Trim().Length > 0)
				yield return current.ToString();
		}

		static int TopLevelIndexOf(string text, char wanted)
		{
			int depth = 0;
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '{')
					depth++;
				else if (text[i] == '}')
					depth--;
				else if (text[i] == '\'')
					return -1;
				else if (depth == 0 && text[i] == wanted)
					return i;
			}
			return -1;
		}

		// {StaticResource key}: the resources of the elements being built (innermost first), then the application's.
		object FindResource(string key, List<object> ancestors)
		{
			object value;
			for (int i = ancestors.Count - 1; i >= 0; i--)
			{
				var resources = ancestors[i] as ResourceDictionary ?? (ancestors[i] as VisualElement)?.Resources;
				if (resources != null && resources.TryGetValue(key, out value))
					return value;
			}
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			throw new InvalidOperationException("no StaticResource " + key);
		}

		// {x:Static prefix:Type.Member}
		object StaticMember(XElement element, string text)
		{
			int dot = text.LastIndexOf('.');
			int colon = text.IndexOf(':');
			XNamespace ns = colon < 0 ? element.GetDefaultNamespace() : element.GetNamespaceOfPrefix(text.Substring(0, colon));
			Type type = ResolveType(element, ns, text.Substring(colon + 1, dot - colon - 1), null);
			string member = text.Substring(dot + 1);
			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.FlattenHierarchy;
			FieldInfo field = type.GetField(member, flags);
			if (field != null)
				return field.GetValue(null);
			PropertyInfo property = type.GetProperty(member, flags) ?? throw new InvalidOperationException(type.Name + " has no static member " + member);
			return property.GetValue(null);
		}

		// An IMarkupExtension class named Name or NameExtension; a prefix-less one not in Xamarin.Forms is looked up in the root's assembly.
		Type ResolveExtension(XElement element, XNamespace ns, string name)
		{
			foreach (string candidate in new[] { name + "Extension", name })
			{
				Type type = FindType(ns, candidate);
				if (type == null && ns == FormsNs)
					type = _rootAssembly.GetTypes().FirstOrDefault(t => t.Name == candidate && typeof(IMarkupExtension).IsAssignableFrom(t));
				if (type != null && typeof(IMarkupExtension).IsAssignableFrom(type))
					return type;
			}
			throw new InvalidOperationException("unknown markup extension " + name);
		}

		// The type for an element or attribute name; x:TypeArguments (e.g. "x:Double") close a generic type (OnPlatform).
		Type ResolveType(XElement element, XNamespace ns, string name, string typeArguments)
		{
			if (typeArguments != null)
				name += "`" + typeArguments.Split(',').Length;
			Type type = FindType(ns, name) ?? throw new XamlParseException(_file + "(" + ((System.Xml.IXmlLineInfo)element).LineNumber + "): unknown element type "
				+ (element.GetPrefixOfNamespace(ns) is string prefix ? prefix + ":" : "") + name + " (xmlns " + ns.NamespaceName + ")");
			if (typeArguments == null)
				return type;
			return type.MakeGenericType(typeArguments.Split(',').Select(a =>
			{
				a = a.Trim();
				int colon = a.IndexOf(':');
				XNamespace argNs = colon < 0 ? element.GetDefaultNamespace() : element.GetNamespaceOfPrefix(a.Substring(0, colon));
				return ResolveType(element, argNs, a.Substring(colon + 1), null);
			}).ToArray());
		}

		Type FindType(XNamespace ns, string name)
		{
			Assembly stubs = typeof(Element).Assembly;
			if (ns == FormsNs)
				return stubs.GetType("Xamarin.Forms." + name) ?? stubs.GetType("Xamarin.Forms.Maps." + name);
			if (ns == XNs)
			{
				Type type = typeof(object).Assembly.GetType("System." + name);
				return type != null && (type.IsPrimitive || type == typeof(string) || type == typeof(object)) ? type : null;
			}
			if (!ns.NamespaceName.StartsWith("clr-namespace:"))
				return null;
			string[] parts = ns.NamespaceName.Substring("clr-namespace:".Length).Split(';');
			string fullName = parts[0].Trim() + "." + name;
			string assemblyName = parts.Select(p => p.Trim()).Where(p => p.StartsWith("assembly=")).Select(p => p.Substring(9)).FirstOrDefault();
			// the libraries' stand-ins all live in the Stubs assembly
			var assemblies = new List<Assembly>();
			if (assemblyName != null)
				assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == assemblyName));
			assemblies.Add(_rootAssembly);
			assemblies.Add(stubs);
			return assemblies.Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
		}

		// A value for a property of the given type: strings are parsed, other values converted (numbers, implicit operators).
		internal static object Coerce(object value, Type type, Type elementType)
		{
			if (value is string text)
				return Parse(text, Nullable.GetUnderlyingType(type) ?? type, elementType);
			if (BindableObject.TryConvert(ref value, type))
				return value;
			MethodInfo op = ImplicitOperator(value, null);
			if (op != null)
			{
				value = op.Invoke(null, new[] { value });
				if (BindableObject.TryConvert(ref value, type))
					return value;
			}
			throw new InvalidCastException("cannot set a " + value.GetType().Name + " as " + type.Name);
		}

		// op_Implicit from the value's type (to type, or to anything when type is null), e.g. OnPlatform<T> to T.
		static MethodInfo ImplicitOperator(object value, Type type)
		{
			return value?.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static)
				.FirstOrDefault(m => m.Name == "op_Implicit" && m.GetParameters()[0].ParameterType.IsInstanceOfType(value)
					&& (type == null || type.IsAssignableFrom(m.ReturnType)));
		}

		static object Parse(string text, Type type, Type elementType)
		{
			CultureInfo invariant = CultureInfo.InvariantCulture;
			string s = text.Trim();
			if (type == typeof(string) || type == typeof(object))
				return text;
			if (type.IsEnum)
				return Enum.Parse(type, s, true);
			if (type == typeof(bool))
				return bool.Parse(s);
			// Any double or float property takes a NamedSize name such as "Large" here, sized by
			// Device.GetNamedSize; in Xamarin.Forms only properties with the FontSizeConverter,
			// such as FontSize, read these names.
			if ((type == typeof(double) || type == typeof(float)) && Enum.TryParse(s, true, out NamedSize named) && !char.IsDigit(s[0]))
				return Convert.ChangeType(Device.GetNamedSize(named, elementType), type, invariant);
			if (type.IsPrimitive || type == typeof(decimal))
				return Convert.ChangeType(s, type, invariant);
			if (type == typeof(TimeSpan))
				return TimeSpan.Parse(s, invariant);
			if (type == typeof(DateTime))
				return DateTime.Parse(s, invariant);
			if (type == typeof(Color) && s.StartsWith("#"))
				return Color.FromHex(s);
			if (type == typeof(Thickness))
			{
				double[] v = s.Split(',').Select(p => double.Parse(p, invariant)).ToArray();
				return v.Length == 1 ? new Thickness(v[0]) : v.Length == 2 ? new Thickness(v[0], v[1], v[0], v[1]) : new Thickness(v[0], v[1], v[2], v[3]);
			}
			if (type == typeof(GridLength))
			{
				if (s.Equals("Auto", StringComparison.OrdinalIgnoreCase))
					return GridLength.Auto;
				if (s.EndsWith("*"))
					return new GridLength(s == "*" ? 1 : double.Parse(s.TrimEnd('*'), invariant), GridUnitType.Star);
				return new GridLength(double.Parse(s, invariant));
			}
			if (type == typeof(Font))
			{
				// "Small", "8", "Bold,Medium"
				var attributes = FontAttributes.None;
				Font font = Font.SystemFontOfSize(NamedSize.Default);
				foreach (string part in s.Split(',').Select(p => p.Trim()))
				{
					if (Enum.TryParse(part, true, out FontAttributes a) && !char.IsDigit(part[0]))
						attributes |= a;
					else if (double.TryParse(part, NumberStyles.Float, invariant, out double size))
						font = Font.SystemFontOfSize(size);
					else
						font = Font.SystemFontOfSize((NamedSize)Enum.Parse(typeof(NamedSize), part, true));
				}
				return font.FontSize > 0 ? Font.SystemFontOfSize(font.FontSize, attributes) : Font.SystemFontOfSize(font.NamedSize, attributes);
			}
			// named values: Color.White, LayoutOptions.Center, Keyboard.Numeric ...
			const BindingFlags statics = BindingFlags.Public | BindingFlags.Static;
			FieldInfo field = type.GetField(s, statics);
			if (field != null && type.IsAssignableFrom(field.FieldType))
				return field.GetValue(null);
			PropertyInfo property = type.GetProperty(s, statics);
			if (property != null && type.IsAssignableFrom(property.PropertyType))
				return property.GetValue(null);
			object value = text;
			if (BindableObject.TryConvert(ref value, type))
				return value;
			throw new FormatException("cannot read \"" + text + "\" as " + type.Name);
		}
	}
}
