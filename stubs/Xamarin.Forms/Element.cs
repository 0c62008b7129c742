// Stand-in for Xamarin.Forms (not served here): the element tree (Parent, children, BindingContext handed down),
// name scopes, resource dictionaries and the ContentProperty attribute.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	public class Element : BindableObject
	{
		Element _parent;

		public string StyleId { get; set; }

		public Element Parent
		{
			get { return _parent; }
			set
			{
				if (_parent == value)
					return;
				_parent = value;
				if (value != null)
					SetInheritedBindingContext(value.BindingContext);
				OnPropertyChanged();
			}
		}

		// Phone hook: the elements directly below this one, in order (layout children, Content, cells, pages,
		// toolbar items, context actions); their BindingContext is inherited from this one.
		public virtual IEnumerable<Element> LogicalChildren
		{
			get { return Enumerable.Empty<Element>(); }
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			foreach (var child in LogicalChildren.ToList())
				child.SetInheritedBindingContext(BindingContext);
		}

		internal void Adopt(Element child)
		{
			if (child != null)
				child.Parent = this;
		}

		internal void Release(Element child)
		{
			if (child != null && child.Parent == this)
				child.Parent = null;
		}

		internal void UnbindTree()
		{
			UnsubscribeBindings();
			foreach (var child in LogicalChildren)
				child.UnbindTree();
		}
	}

	// A child list that tells its owner what was added and removed.
	sealed class ChildList<T> : Collection<T>
	{
		readonly Action<T> _added;
		readonly Action<T> _removed;

		public ChildList(Action<T> added, Action<T> removed)
		{
			_added = added;
			_removed = removed;
		}

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			_added(item);
		}

		protected override void SetItem(int index, T item)
		{
			var old = this[index];
			base.SetItem(index, item);
			_removed(old);
			_added(item);
		}

		protected override void RemoveItem(int index)
		{
			var old = this[index];
			base.RemoveItem(index);
			_removed(old);
		}

		protected override void ClearItems()
		{
			var old = this.ToList();
			base.ClearItems();
			foreach (var item in old)
				_removed(item);
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ContentPropertyAttribute : Attribute
	{
		public ContentPropertyAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}

	/// <summary>
	/// A plain dictionary here, with no merged dictionaries. Nothing looks a key up through parent
	/// elements or the Application, as Xamarin.Forms resource lookup does.
	/// </summary>
	public class ResourceDictionary : Dictionary<string, object>
	{
	}

	public static class NameScopeExtensions
	{
		public static T FindByName<T>(this Element element, string name)
		{
			for (var e = element; e != null; e = e.Parent)
			{
				var scope = NameScope.GetNameScope(e);
				if (scope != null)
					return (T)scope.FindByName(name);
			}
			return default(T);
		}
	}
}

namespace Xamarin.Forms.Internals
{
	public interface INameScope
	{
		object FindByName(string name);
		void RegisterName(string name, object scopedElement);
	}

	public class NameScope : INameScope
	{
		public static readonly BindableProperty NameScopeProperty =
			BindableProperty.Create("NameScope", typeof(INameScope), typeof(NameScope));

		readonly Dictionary<string, object> _names = new Dictionary<string, object>();

		public object FindByName(string name)
		{
			object value;
			return _names.TryGetValue(name, out value) ? value : null;
		}

		public void RegisterName(string name, object scopedElement)
		{
			_names.Add(name, scopedElement);
		}

		public static INameScope GetNameScope(BindableObject bindable)
		{
			return (INameScope)bindable.GetValue(NameScopeProperty);
		}

		public static void SetNameScope(BindableObject bindable, INameScope value)
		{
			bindable.SetValue(NameScopeProperty, value);
		}
	}
}
