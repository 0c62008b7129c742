// Stand-in for Xamarin.Forms (not served here): ListView. It makes one cell per item from ItemTemplate (and a
// header cell per group when grouped), with the item as BindingContext, and makes them again when ItemsSource
// changes or the collection raises CollectionChanged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
	public class ItemTappedEventArgs : EventArgs
	{
		public ItemTappedEventArgs(object group, object item)
		{
			Group = group;
			Item = item;
		}

		public object Group { get; private set; }
		public object Item { get; private set; }
	}

	public class ItemVisibilityEventArgs : EventArgs
	{
		public ItemVisibilityEventArgs(object item)
		{
			Item = item;
		}

		public object Item { get; private set; }
	}

	public class SelectedItemChangedEventArgs : EventArgs
	{
		public SelectedItemChangedEventArgs(object selectedItem)
		{
			SelectedItem = selectedItem;
		}

		public object SelectedItem { get; private set; }
	}

	public class ListView : View
	{
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(ListView),
			propertyChanged: (b, o, n) => ((ListView)b).OnItemsSourceChanged());
		public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(ListView),
			null, BindingMode.OneWayToSource, propertyChanged: (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n)));
		public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create("RefreshCommand", typeof(ICommand), typeof(ListView));
		public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create("IsRefreshing", typeof(bool), typeof(ListView),
			false, BindingMode.TwoWay);

		readonly List<Cell> _cells = new List<Cell>();
		readonly Dictionary<Cell, object> _groupOf = new Dictionary<Cell, object>();
		readonly HashSet<Cell> _headers = new HashSet<Cell>();
		readonly List<INotifyCollectionChanged> _watched = new List<INotifyCollectionChanged>();
		readonly HashSet<object> _appeared = new HashSet<object>(ReferenceEqualityComparer.Instance);
		DataTemplate _itemTemplate, _groupHeaderTemplate;
		bool _isGroupingEnabled;

		public IEnumerable ItemsSource
		{
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		public ICommand RefreshCommand
		{
			get { return (ICommand)GetValue(RefreshCommandProperty); }
			set { SetValue(RefreshCommandProperty, value); }
		}

		public bool IsRefreshing
		{
			get { return (bool)GetValue(IsRefreshingProperty); }
			set { SetValue(IsRefreshingProperty, value); }
		}

		public DataTemplate ItemTemplate
		{
			get { return _itemTemplate; }
			set { _itemTemplate = value; MakeCells(); }
		}

		public DataTemplate GroupHeaderTemplate
		{
			get { return _groupHeaderTemplate; }
			set { _groupHeaderTemplate = value; MakeCells(); }
		}

		public bool IsGroupingEnabled
		{
			get { return _isGroupingEnabled; }
			set { _isGroupingEnabled = value; MakeCells(); }
		}

		public BindingBase GroupDisplayBinding { get; set; }
		public bool HasUnevenRows { get; set; }
		public int RowHeight { get; set; } = -1;
		public bool IsPullToRefreshEnabled { get; set; }
		public ListViewCachingStrategy CachingStrategy { get; set; }

		public event EventHandler<ItemTappedEventArgs> ItemTapped;
		public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
		public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;

		// The cells in order: with grouping, each group's header cell and then the group's item cells.
		public override IEnumerable<Element> LogicalChildren
		{
			get { return _cells; }
		}

		// Phone hook: true for a group header cell (it cannot be tapped).
		public bool IsGroupHeader(Cell cell)
		{
			return _headers.Contains(cell);
		}

		// Phone hook: the user taps the row of this cell.
		public void SendItemTapped(Cell cell)
		{
			if (!_cells.Contains(cell) || _headers.Contains(cell))
				return;
			SelectedItem = cell.BindingContext;
			cell.SendTapped();
			ItemTapped?.Invoke(this, new ItemTappedEventArgs(_groupOf[cell], cell.BindingContext));
		}

		/// <summary>
		/// Does nothing in this stub, whereas Xamarin.Forms scrolls the list until the item's row
		/// stands at the given position.
		/// </summary>
		public void ScrollTo(object item, ScrollToPosition position, bool animated)
		{
		}

		public void EndRefresh()
		{
			IsRefreshing = false;
		}

		void OnItemsSourceChanged()
		{
			_appeared.Clear();
			MakeCells();
		}

		void MakeCells()
		{
			foreach (var cell in _cells)
				cell.UnbindTree();
			foreach (var collection in _watched)
				collection.CollectionChanged -= OnCollectionChanged;
			_watched.Clear();
			_cells.Clear();
			_groupOf.Clear();
			_headers.Clear();
			var source = ItemsSource;
			if (source == null)
				return;
			Watch(source);
			if (!_isGroupingEnabled)
			{
				foreach (var item in source)
					Add(MakeCell(_itemTemplate, item), null);
			}
			else
			{
				foreach (var group in source)
				{
					var header = MakeHeader(group);
					_headers.Add(header);
					Add(header, group);
					Watch(group);
					foreach (var item in (group as IEnumerable) ?? new object[0])
						Add(MakeCell(_itemTemplate, item), group);
				}
			}
			Appear();
		}

		void Watch(object collection)
		{
			var observable = collection as INotifyCollectionChanged;
			if (observable != null)
			{
				observable.CollectionChanged += OnCollectionChanged;
				_watched.Add(observable);
			}
		}

		void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Items added at the end of a flat list get new cells; any other change makes all cells again.
			if (_isGroupingEnabled || e.Action != NotifyCollectionChangedAction.Add || e.NewStartingIndex != _cells.Count)
			{
				MakeCells();
				return;
			}
			foreach (var item in e.NewItems)
				Add(MakeCell(_itemTemplate, item), null);
			Appear();
		}

		/// <summary>
		/// Raises ItemAppearing for every row at once, and only once per item until ItemsSource is
		/// set again; Xamarin.Forms raises it as each row comes onto the screen, and again when a
		/// row that scrolled away comes back.
		/// </summary>
		void Appear()
		{
			foreach (var cell in _cells.Where(c => !_headers.Contains(c)).ToList())
			{
				if (cell.BindingContext != null && _appeared.Add(cell.BindingContext))
					ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(cell.BindingContext));
			}
		}

		void Add(Cell cell, object group)
		{
			_cells.Add(cell);
			_groupOf[cell] = group;
			cell.Parent = this;
		}

		Cell MakeHeader(object group)
		{
			if (_groupHeaderTemplate != null)
				return MakeCell(_groupHeaderTemplate, group);
			var label = new Label();
			if (GroupDisplayBinding != null)
				label.SetBinding(Label.TextProperty, GroupDisplayBinding);
			else
				label.Text = Convert.ToString(group);
			return new ViewCell { View = label, BindingContext = group };
		}

		static Cell MakeCell(DataTemplate template, object item)
		{
			var content = template?.CreateContent();
			// With no ItemTemplate, this stub makes a ViewCell holding a Label with the item's
			// text, where Xamarin.Forms makes a TextCell whose Text is the item's ToString.
			var cell = content as Cell ?? new ViewCell { View = content as View ?? new Label { Text = Convert.ToString(item) } };
			cell.BindingContext = item;
			return cell;
		}
	}
}
