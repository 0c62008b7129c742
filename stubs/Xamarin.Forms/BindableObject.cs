// Stand-in for Xamarin.Forms (not served here): bindable objects and their properties.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
	public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource }

	public delegate bool ValidateValueDelegate(BindableObject bindable, object value);

	public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);

	public sealed class BindableProperty
	{
		BindableProperty() { }

		public string PropertyName { get; private set; }
		public Type ReturnType { get; private set; }
		public Type DeclaringType { get; private set; }
		public object DefaultValue { get; private set; }
		public BindingMode DefaultBindingMode { get; private set; }
		internal ValidateValueDelegate ValidateValue;
		internal BindingPropertyChangedDelegate PropertyChanged;

		/// <summary>
		/// Unlike Xamarin.Forms, which throws for a null property name, return type or declaring
		/// type and for a default value that is not of the return type, this stub checks none of
		/// these and takes no propertyChanging, coerceValue or defaultValueCreator arguments.
		/// </summary>
		public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
			BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
			BindingPropertyChangedDelegate propertyChanged = null)
		{
			if (defaultValue == null && returnType.IsValueType)
				defaultValue = Activator.CreateInstance(returnType);
			return new BindableProperty
			{
				PropertyName = propertyName, ReturnType = returnType, DeclaringType = declaringType, DefaultValue = defaultValue,
				DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode,
				ValidateValue = validateValue, PropertyChanged = propertyChanged
			};
		}
	}

	public class BindableObject : INotifyPropertyChanged
	{
		readonly Dictionary<BindableProperty, object> _values = new Dictionary<BindableProperty, object>();
		readonly Dictionary<BindableProperty, BindingExpression> _bindings = new Dictionary<BindableProperty, BindingExpression>();
		object _context;
		bool _contextSet;

		public event PropertyChangedEventHandler PropertyChanged;

		public object BindingContext
		{
			get { return _context; }
			set { _contextSet = true; SetContext(value); }
		}

		internal void SetInheritedBindingContext(object value)
		{
			if (!_contextSet)
				SetContext(value);
		}

		void SetContext(object value)
		{
			if (Equals(_context, value))
				return;
			_context = value;
			foreach (var binding in _bindings.Values.ToList())
				binding.Apply();
			OnBindingContextChanged();
		}

		protected virtual void OnBindingContextChanged()
		{
			OnPropertyChanged(nameof(BindingContext));
		}

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public object GetValue(BindableProperty property)
		{
			object value;
			return _values.TryGetValue(property, out value) ? value : property.DefaultValue;
		}

		/// <summary>
		/// Xamarin.Forms also raises PropertyChanging before a value changes; this stub has no
		/// PropertyChanging event and raises only PropertyChanged, from SetValueCore.
		/// </summary>
		public void SetValue(BindableProperty property, object value)
		{
			if (!TryConvert(ref value, property.ReturnType))
				throw new ArgumentException("Value of type " + value.GetType() + " can not be assigned to " + property.PropertyName);
			// As in Xamarin.Forms, setting a value from code drops a OneWay binding on that property.
			BindingExpression binding;
			if (_bindings.TryGetValue(property, out binding) && binding.Mode == BindingMode.OneWay)
				RemoveBinding(property);
			if (SetValueCore(property, value) && _bindings.TryGetValue(property, out binding))
				binding.WriteBack(value);
		}

		internal bool SetValueCore(BindableProperty property, object value)
		{
			if (property.ValidateValue != null && !property.ValidateValue(this, value))
				throw new ArgumentException("Value is an invalid value for " + property.PropertyName);
			var old = GetValue(property);
			if (Equals(old, value))
				return false;
			_values[property] = value;
			property.PropertyChanged?.Invoke(this, old, value);
			OnPropertyChanged(property.PropertyName);
			return true;
		}

		public void SetBinding(BindableProperty targetProperty, BindingBase binding)
		{
			RemoveBinding(targetProperty);
			// Only a Binding is accepted: any other BindingBase, such as a TemplateBinding, which
			// Xamarin.Forms applies, throws InvalidCastException at this cast.
			var expression = new BindingExpression(this, targetProperty, (Binding)binding);
			_bindings[targetProperty] = expression;
			expression.Apply();
		}

		// Phone hook: true while the property takes its value from a binding (a picture of the data, not a decoration).
		public bool IsBound(BindableProperty property)
		{
			return _bindings.ContainsKey(property);
		}

		internal void RemoveBinding(BindableProperty property)
		{
			BindingExpression binding;
			if (_bindings.TryGetValue(property, out binding))
			{
				binding.Unsubscribe();
				_bindings.Remove(property);
			}
		}

		internal void UnsubscribeBindings()
		{
			foreach (var binding in _bindings.Values)
				binding.Unsubscribe();
		}

		// Converts a value for a property of the given type (numbers, strings, enums, implicit operators such as
		// string to ImageSource or OnPlatform<T> to T); false when it cannot.
		internal static bool TryConvert(ref object value, Type type)
		{
			if (value == null)
			{
				if (type.IsValueType && Nullable.GetUnderlyingType(type) == null)
					value = Activator.CreateInstance(type);
				return true;
			}
			if (type.IsInstanceOfType(value))
				return true;
			var target = Nullable.GetUnderlyingType(type) ?? type;
			try
			{
				var source = value;
				var op = target.GetMethods(BindingFlags.Public | BindingFlags.Static)
					.Concat(value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static))
					.FirstOrDefault(m => m.Name == "op_Implicit" && target.IsAssignableFrom(m.ReturnType)
						&& m.GetParameters()[0].ParameterType.IsInstanceOfType(source));
				if (op != null)
					value = op.Invoke(null, new[] { value });
				else if (target == typeof(string))
					value = Convert.ToString(value, CultureInfo.InvariantCulture);
				else if (target.IsEnum)
					value = value is string ? Enum.Parse(target, (string)value) : Enum.ToObject(target, value);
				else if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
					value = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
				else
					return false;
				return true;
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException
				|| e is TargetInvocationException)
			{
				return false;
			}
		}
	}

	public static class BindableObjectExtensions
	{
		public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path,
			BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null)
		{
			self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
		}
	}
}
