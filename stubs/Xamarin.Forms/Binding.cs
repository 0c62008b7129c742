// Stand-in for Xamarin.Forms (not served here): bindings, evaluated by reflection along a dotted path and
// re-evaluated when any object on the path raises PropertyChanged; TwoWay bindings write back to the source.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Xamarin.Forms
{
	public interface IValueConverter
	{
		object Convert(object value, Type targetType, object parameter, CultureInfo culture);
		object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
	}

	public abstract class BindingBase
	{
		public BindingMode Mode { get; set; }
		public string StringFormat { get; set; }
	}

	public sealed class Binding : BindingBase
	{
		public Binding() { }

		public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null,
			object converterParameter = null, string stringFormat = null, object source = null)
		{
			Path = path;
			Mode = mode;
			Converter = converter;
			ConverterParameter = converterParameter;
			StringFormat = stringFormat;
			Source = source;
		}

		public string Path { get; set; }
		public IValueConverter Converter { get; set; }
		public object ConverterParameter { get; set; }
		public object Source { get; set; }
	}

	// One binding set on one property of one object.
	sealed class BindingExpression
	{
		readonly BindableObject _target;
		readonly BindableProperty _property;
		readonly Binding _binding;
		readonly string[] _parts;
		readonly List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>> _subscriptions =
			new List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>>();

		public BindingExpression(BindableObject target, BindableProperty property, Binding binding)
		{
			_target = target;
			_property = property;
			_binding = binding;
			var path = (binding.Path ?? "").Trim();
			// Each dotted step is taken as a plain property name. An indexer step such as
			// Items[0], which Xamarin.Forms resolves, finds no property here, so the target gets
			// the property's default value.
			_parts = path == "" || path == "." ? new string[0] : path.Split('.');
		}

		public BindingMode Mode
		{
			get { return _binding.Mode == BindingMode.Default ? _property.DefaultBindingMode : _binding.Mode; }
		}

		object Source
		{
			get { return _binding.Source ?? _target.BindingContext; }
		}

		public void Apply()
		{
			Unsubscribe();
			object value = Source;
			bool found = true;
			for (int i = 0; i < _parts.Length && found; i++)
			{
				if (value == null)
				{
					found = false;
					break;
				}
				Subscribe(value, _parts[i]);
				var prop = FindProperty(value.GetType(), _parts[i]);
				found = prop != null && prop.CanRead;
				value = found ? prop.GetValue(value) : null;
			}
			if (Mode == BindingMode.OneWayToSource)
			{
				WriteBack(_target.GetValue(_property));
				return;
			}
			if (!found)
			{
				_target.SetValueCore(_property, _property.DefaultValue);
				return;
			}
			if (_binding.Converter != null)
				value = _binding.Converter.Convert(value, _property.ReturnType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
			if (_binding.StringFormat != null)
				value = string.Format(_binding.StringFormat, value);
			if (BindableObject.TryConvert(ref value, _property.ReturnType))
				_target.SetValueCore(_property, value);
		}

		public void WriteBack(object value)
		{
			if (Mode != BindingMode.TwoWay && Mode != BindingMode.OneWayToSource || _parts.Length == 0)
				return;
			object owner = Source;
			for (int i = 0; i < _parts.Length - 1 && owner != null; i++)
			{
				var step = FindProperty(owner.GetType(), _parts[i]);
				owner = step != null ? step.GetValue(owner) : null;
			}
			var prop = owner == null ? null : FindProperty(owner.GetType(), _parts[_parts.Length - 1]);
			if (prop == null || !prop.CanWrite)
				return;
			if (_binding.Converter != null)
				value = _binding.Converter.ConvertBack(value, prop.PropertyType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
			if (BindableObject.TryConvert(ref value, prop.PropertyType))
				prop.SetValue(owner, value);
		}

		void Subscribe(object source, string part)
		{
			var npc = source as INotifyPropertyChanged;
			if (npc == null)
				return;
			PropertyChangedEventHandler handler = (s, e) =>
			{
				if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == part)
					Apply();
			};
			npc.PropertyChanged += handler;
			_subscriptions.Add(new KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>(npc, handler));
		}

		public void Unsubscribe()
		{
			foreach (var s in _subscriptions)
				s.Key.PropertyChanged -= s.Value;
			_subscriptions.Clear();
		}

		static PropertyInfo FindProperty(Type type, string name)
		{
			for (; type != null; type = type.BaseType)
			{
				var prop = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (prop != null && prop.GetIndexParameters().Length == 0)
					return prop;
			}
			return null;
		}
	}
}
