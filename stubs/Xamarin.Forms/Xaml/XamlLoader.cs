// Stand-in for Xamarin.Forms.Xaml (not served here): builds a XAML tree by reflection. Elements become objects
// (types from the xmlns), attributes become properties (string conversion, markup extensions, bindings),
// event attributes hook the root's handler methods, children go to property elements or the content property.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
	sealed partial class XamlLoader
	{
		internal const string FormsNs = "http://xamarin.com/schemas/2014/forms";
		internal const string XNs = "http://schemas.microsoft.com/winfx/2009/xaml";
		const BindingFlags AnyMember = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

		// Properties that only change how things look; a stand-in type without them just skips them.
		static readonly HashSet<string> Visual = new HashSet<string>
		{
			"Font", "FontSize", "FontFamily", "FontAttributes", "TextColor", "BackgroundColor", "Color", "BorderColor", "BorderWidth",
			"BorderRadius", "Opacity", "HorizontalOptions", "VerticalOptions", "Margin", "Padding", "Spacing", "RowSpacing",
			"ColumnSpacing", "WidthRequest", "HeightRequest", "MinimumWidthRequest", "MinimumHeightRequest", "Aspect",
			"HorizontalTextAlignment", "VerticalTextAlignment", "LineBreakMode", "Orientation", "RowHeight", "HasUnevenRows",
			"CachingStrategy", "InputTransparent", "Icon", "Image", "Height", "Width", "Keyboard", "IsShowingUser", "MapType",
			"BarBackgroundColor", "BarTextColor", "Row", "Column", "RowSpan", "ColumnSpan",
		};

		readonly object _root;
		readonly Assembly _rootAssembly;
		readonly string _file;

		public XamlLoader(object root, string file)
		{
			_root = root;
			_rootAssembly = root.GetType().Assembly;
			_file = file;
		}

		public void LoadRoot(XElement element)
		{
			var bindable = _root as BindableObject;
			INameScope scope = bindable == null ? null : NameScope.GetNameScope(bindable);
			if (scope == null)
			{
				scope = new NameScope();
				if (bindable != null)
					NameScope.SetNameScope(bindable, scope);
			}
			Fill(_root, element, new List<object>(), scope);
		}

		// Builds one element (not the root) with its subtree.
		object Build(XElement element, List<object> ancestors, INameScope scope)
		{
			if (element.Name == XName.Get("DataTemplate", FormsNs))
			{
				XElement content = element.Elements().FirstOrDefault();
				var captured = ancestors.ToList();
				return new DataTemplate(() => BuildTemplateContent(content, captured));
			}
			Type type = ResolveType(element, element.Name.Namespace, element.Name.LocalName, element.Attribute(XName.Get("TypeArguments", XNs))?.Value);
			object obj;
			try
			{
				// Any parameterless constructor, public or not, is used; an x:FactoryMethod
				// attribute, which Xamarin.Forms would call instead, is skipped in Fill like every
				// x: attribute but x:Name.
				obj = Activator.CreateInstance(type, true);
			}
			catch (TargetInvocationException e)
			{
				throw Error(element, "creating " + type.FullName + ": " + e.InnerException.Message, e.InnerException);
			}
			Fill(obj, element, ancestors, scope);
			return obj;
		}

		// A DataTemplate's content is built anew for each use, with its own name scope.
		object BuildTemplateContent(XElement content, List<object> ancestors)
		{
			if (content == null)
				return null;
			var scope = new NameScope();
			object obj = Build(content, ancestors.ToList(), scope);
			if (obj is BindableObject bindable)
				NameScope.SetNameScope(bindable, scope);
			return obj;
		}

		void Fill(object obj, XElement element, List<object> ancestors, INameScope scope)
		{
			ancestors.Add(obj);
			foreach (XAttribute attribute in element.Attributes())
			{
				if (attribute.IsNamespaceDeclaration)
					continue;
				if (attribute.Name.Namespace == XNs)
				{
					if (attribute.Name.LocalName == "Name")
					{
						scope.RegisterName(attribute.Value, obj);
						if (obj is Element named && string.IsNullOrEmpty(named.StyleId))
							named.StyleId = attribute.Value;
					}
					continue;
				}
				Guard(element, () => SetAttribute(obj, element, attribute, ancestors));
			}
			foreach (XElement child in element.Elements())
			{
				if (child.Name.LocalName.Contains('.'))
					Guard(child, () => SetPropertyElement(obj, child, ancestors, scope));
				else
				{
					object value = Build(child, ancestors, scope);
					Guard(child, () => AddContent(obj, value, (string)child.Attribute(XName.Get("Key", XNs))));
				}
			}
			ancestors.RemoveAt(ancestors.Count - 1);
		}

		void SetAttribute(object obj, XElement element, XAttribute attribute, List<object> ancestors)
		{
			string name = attribute.Name.LocalName;
			int dot = name.IndexOf('.');
			if (dot > 0)
			{
				XNamespace ns = attribute.Name.Namespace == XNamespace.None ? element.GetDefaultNamespace() : attribute.Name.Namespace;
				Type owner = ResolveType(element, ns, name.Substring(0, dot), null);
				name = name.Substring(dot + 1);
				if (!owner.IsInstanceOfType(obj))
				{
					SetAttached(obj, owner, name, Evaluate(attribute.Value, element, ancestors));
					return;
				}
			}
			EventInfo ev = obj.GetType().GetEvent(name);
			if (ev != null)
			{
				HookEvent(obj, ev, attribute.Value);
				return;
			}
			SetProperty(obj, name, Evaluate(attribute.Value, element, ancestors));
		}

		// <Owner.Property> children: one value is set, several (or one that is an item) are added to the collection.
		void SetPropertyElement(object obj, XElement element, List<object> ancestors, INameScope scope)
		{
			string[] parts = element.Name.LocalName.Split('.');
			Type owner = ResolveType(element, element.Name.Namespace, parts[0], null);
			string name = parts[1];
			var values = element.Elements()
				.Select(e => new KeyValuePair<string, object>((string)e.Attribute(XName.Get("Key", XNs)), Build(e, ancestors, scope)))
				.ToList();
			if (!owner.IsInstanceOfType(obj))
			{
				SetAttached(obj, owner, name, values.Single().Value);
				return;
			}
			PropertyInfo property = FindProperty(obj.GetType(), name);
			if (property == null || values.Count == 1 && values[0].Key == null && IsAssignable(property.PropertyType, values[0].Value) && property.GetSetMethod() != null)
			{
				SetProperty(obj, name, values.Single().Value);
				return;
			}
			object collection = property.GetValue(obj);
			if (collection == null && typeof(ResourceDictionary).IsAssignableFrom(property.PropertyType))
				property.SetValue(obj, collection = new ResourceDictionary());
			foreach (var value in values)
				AddTo(collection, value.Value, value.Key, property.Name);
		}

		void AddContent(object obj, object value, string key)
		{
			var content = obj.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
			if (content == null || obj is ResourceDictionary)
			{
				AddTo(obj, value, key, obj.GetType().Name);
				return;
			}
			PropertyInfo property = FindProperty(obj.GetType(), content.Name);
			if (property.GetSetMethod() != null && IsAssignable(property.PropertyType, value))
				property.SetValue(obj, Coerce(value, property.PropertyType, obj.GetType()));
			else
				AddTo(property.GetValue(obj), value, key, content.Name);
		}

		static void AddTo(object collection, object value, string key, string what)
		{
			// Xamarin.Forms keys a Style that has no x:Key by the full name of its TargetType (an
			// implicit style); this stub throws instead.
			if (collection is ResourceDictionary dictionary)
				dictionary.Add(key ?? throw new InvalidOperationException("a resource needs an x:Key"), value);
			else if (collection is IList list)
				list.Add(value);
			else
			{
				MethodInfo add = collection?.GetType().GetMethods()
					.FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
				if (add == null)
					throw new InvalidOperationException(what + " takes no " + value?.GetType().Name);
				add.Invoke(collection, new[] { value });
			}
		}

		// Sets a value, a binding, or skips a visual property that the stand-in type does not have.
		void SetProperty(object obj, string name, object value)
		{
			Type type = obj.GetType();
			PropertyInfo property = FindProperty(type, name);
			BindableProperty bindable = FindBindableProperty(type, name);
			if (value is BindingBase binding && (property == null || !typeof(BindingBase).IsAssignableFrom(property.PropertyType)))
			{
				if (bindable == null || !(obj is BindableObject target))
				{
					// Xamarin.Forms reports a property that the type lacks as a XAML error; here a
					// name in Visual is dropped without notice, so a misspelled or missing visual
					// property goes unreported.
					if (Visual.Contains(name))
						return;
					throw new InvalidOperationException(type.Name + "." + name + " is not a bindable property");
				}
				target.SetBinding(bindable, binding);
			}
			else if (property != null && property.GetSetMethod() != null)
				property.SetValue(obj, Coerce(value, property.PropertyType, type));
			else if (bindable != null && obj is BindableObject target)
				target.SetValue(bindable, Coerce(value, bindable.ReturnType, type));
			else if (!Visual.Contains(name))
				throw new InvalidOperationException(type.Name + " has no settable property " + name);
		}

		// Owner.Name="..." on another element: static SetName(bindable, value), else the NameProperty bindable property.
		static void SetAttached(object obj, Type owner, string name, object value)
		{
			BindableProperty bindable = FindBindableProperty(owner, name);
			if (value is BindingBase binding && bindable != null)
			{
				((BindableObject)obj).SetBinding(bindable, binding);
				return;
			}
			MethodInfo setter = owner.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static);
			if (setter != null && setter.GetParameters().Length == 2)
				setter.Invoke(null, new[] { obj, Coerce(value, setter.GetParameters()[1].ParameterType, obj.GetType()) });
			else if (bindable != null && obj is BindableObject target)
				target.SetValue(bindable, Coerce(value, bindable.ReturnType, obj.GetType()));
			else if (!Visual.Contains(name))
				throw new InvalidOperationException(owner.Name + " has no attached property " + name);
		}

		// Event="Handler": the root's method of that name (any visibility) that fits the event's delegate.
		void HookEvent(object obj, EventInfo ev, string handler)
		{
			for (Type type = _root.GetType(); type != null; type = type.BaseType)
				foreach (MethodInfo method in type.GetMethods(AnyMember).Where(m => m.Name == handler))
				{
					Delegate d = Delegate.CreateDelegate(ev.EventHandlerType, method.IsStatic ? null : _root, method, false);
					if (d != null)
					{
						ev.AddEventHandler(obj, d);
						return;
					}
				}
			throw new InvalidOperationException(_root.GetType().Name + " has no handler " + handler + " for " + ev.Name);
		}

		internal static PropertyInfo FindProperty(Type type, string name)
		{
			for (; type != null; type = type.BaseType)
			{
				PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (property != null && property.GetIndexParameters().Length == 0)
					return property;
			}
			return null;
		}

		static BindableProperty FindBindableProperty(Type type, string name)
		{
			for (; type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
				if (field != null && field.FieldType == typeof(BindableProperty))
					return (BindableProperty)field.GetValue(null);
			}
			return null;
		}

		static bool IsAssignable(Type type, object value)
		{
			return value == null || type.IsInstanceOfType(value) || value is string || value is IConvertible && typeof(IConvertible).IsAssignableFrom(type)
				|| ImplicitOperator(value, type) != null;
		}

		// Runs action; a failure is reported with the file, line and element.
		void Guard(XElement element, Action action)
		{
			try
			{
				action();
			}
			catch (Exception e) when (!(e is XamlParseException))
			{
				Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				throw Error(element, inner.Message, inner);
			}
		}

		XamlParseException Error(XElement element, string message, Exception inner = null)
		{
			var line = (IXmlLineInfo)element;
			// Xamarin.Forms gives the position as line and column after "Position"; this stub
			// gives the resource name and the line only.
			return new XamlParseException(_file + "(" + line.LineNumber + "): <" + element.Name.LocalName + ">: " + message, inner);
		}
	}
}
