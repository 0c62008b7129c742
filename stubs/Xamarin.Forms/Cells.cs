// Stand-in for Xamarin.Forms (not served here): cells, TableView, menu and toolbar items, the tap gesture
// and DataTemplate.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
	public class Cell : Element
	{
		public Cell()
		{
			ContextActions = new ChildList<MenuItem>(Adopt, Release);
		}

		public IList<MenuItem> ContextActions { get; private set; }
		public double Height { get; set; } = -1;

		public event EventHandler Tapped;

		public override IEnumerable<Element> LogicalChildren
		{
			get { return ContextActions; }
		}

		// Phone hook: the user taps the cell (a ListView row: use ListView.SendItemTapped instead).
		public void SendTapped()
		{
			Tapped?.Invoke(this, EventArgs.Empty);
		}
	}

	[ContentProperty("View")]
	public class ViewCell : Cell
	{
		View _view;

		public View View
		{
			get { return _view; }
			set { Release(_view); _view = value; Adopt(value); }
		}

		public override IEnumerable<Element> LogicalChildren
		{
			get { return _view == null ? base.LogicalChildren : new Element[] { _view }.Concat(base.LogicalChildren); }
		}
	}

	public class SwitchCell : Cell
	{
		public static readonly BindableProperty OnProperty = BindableProperty.Create("On", typeof(bool), typeof(SwitchCell),
			false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SwitchCell)b).OnChanged?.Invoke(b, new ToggledEventArgs((bool)n)));

		public bool On
		{
			get { return (bool)GetValue(OnProperty); }
			set { SetValue(OnProperty, value); }
		}

		public string Text { get; set; }

		public event EventHandler<ToggledEventArgs> OnChanged;
	}

	public class EntryCell : Cell
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(EntryCell),
			null, BindingMode.TwoWay);

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public string Label { get; set; }
	}

	// TableRoot and TableSection: titled lists that tell their TableView when they change.
	public abstract class TableSectionBase<T> : Collection<T>
	{
		internal event Action Changed;

		public string Title { get; set; }

		protected void OnChanged()
		{
			Changed?.Invoke();
		}

		/// <summary>
		/// Only inserts raise Changed here. Removing or replacing a cell or section tells nobody
		/// and leaves its Parent set, while Xamarin.Forms sections raise CollectionChanged on every
		/// change.
		/// </summary>
		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			var section = item as TableSectionBase<Cell>;
			if (section != null)
				section.Changed += OnChanged;
			OnChanged();
		}
	}

	public sealed class TableRoot : TableSectionBase<TableSection>
	{
	}

	public sealed class TableSection : TableSectionBase<Cell>
	{
	}

	[ContentProperty("Root")]
	public class TableView : View
	{
		TableRoot _root;

		public TableRoot Root
		{
			get { return _root; }
			set
			{
				if (_root != null)
					_root.Changed -= AdoptCells;
				_root = value;
				if (_root != null)
					_root.Changed += AdoptCells;
				AdoptCells();
			}
		}

		public int RowHeight { get; set; } = -1;

		// The cells of all sections, in order (the section titles are in Root).
		public override IEnumerable<Element> LogicalChildren
		{
			get { return _root == null ? Enumerable.Empty<Element>() : _root.SelectMany(s => s).ToList(); }
		}

		void AdoptCells()
		{
			foreach (var cell in LogicalChildren)
				Adopt(cell);
		}
	}

	public class MenuItem : Element
	{
		public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(MenuItem));

		public object CommandParameter
		{
			get { return GetValue(CommandParameterProperty); }
			set { SetValue(CommandParameterProperty, value); }
		}

		/// <summary>
		/// Text, Icon, IsDestructive and Command are plain properties here, so no Binding can
		/// target them, whereas in Xamarin.Forms they are bindable properties.
		/// </summary>
		public string Text { get; set; }
		public FileImageSource Icon { get; set; }
		public bool IsDestructive { get; set; }
		public ICommand Command { get; set; }

		public event EventHandler Clicked;

		// Phone hook: the user taps the item (runs Command, then Clicked).
		public void Activate()
		{
			if (Command != null && Command.CanExecute(CommandParameter))
				Command.Execute(CommandParameter);
			Clicked?.Invoke(this, EventArgs.Empty);
		}
	}

	public enum ToolbarItemOrder { Default, Primary, Secondary }

	public class ToolbarItem : MenuItem
	{
		public ToolbarItem()
		{
		}

		public ToolbarItem(string name, string icon, Action activated, ToolbarItemOrder order = ToolbarItemOrder.Default, int priority = 0)
		{
			Text = name;
			Icon = icon;
			Order = order;
			Priority = priority;
			Clicked += (s, e) => activated();
		}

		public ToolbarItemOrder Order { get; set; }
		public int Priority { get; set; }
	}

	public class TapGestureRecognizer : Element, IGestureRecognizer
	{
		/// <summary>
		/// Command and CommandParameter are plain properties here, unlike the bindable ones in
		/// Xamarin.Forms, so a Binding cannot set them.
		/// </summary>
		public ICommand Command { get; set; }
		public object CommandParameter { get; set; }
		public int NumberOfTapsRequired { get; set; } = 1;

		public event EventHandler Tapped;

		// Phone hook: the user taps the view that carries this recognizer.
		public void SendTapped(View sender)
		{
			if (Command != null && Command.CanExecute(CommandParameter))
				Command.Execute(CommandParameter);
			Tapped?.Invoke(sender, EventArgs.Empty);
		}
	}

	public class DataTemplate
	{
		public DataTemplate(Func<object> loadTemplate)
		{
			LoadTemplate = loadTemplate;
		}

		public Func<object> LoadTemplate { get; private set; }

		public object CreateContent()
		{
			return LoadTemplate();
		}
	}
}
