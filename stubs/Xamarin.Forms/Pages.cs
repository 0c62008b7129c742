// Stand-in for Xamarin.Forms (not served here): pages, navigation and alerts. Pages get OnAppearing and
// OnDisappearing as they come on and leave the phone's screen; alerts wait for the phone's user (Alert.Open).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
	public class Page : VisualElement
	{
		public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(Page));

		bool _hasAppeared;

		public Page()
		{
			ToolbarItems = new ChildList<ToolbarItem>(Adopt, Release);
		}

		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		public FileImageSource Icon { get; set; }
		public IList<ToolbarItem> ToolbarItems { get; private set; }

		public override IEnumerable<Element> LogicalChildren
		{
			get { return ToolbarItems; }
		}

		// The child pages on screen while this page is (current tab, top of the navigation stack, ...).
		internal virtual IEnumerable<Page> ShownPages
		{
			get { return Enumerable.Empty<Page>(); }
		}

		protected virtual void OnAppearing()
		{
		}

		protected virtual void OnDisappearing()
		{
		}

		internal void SendAppearing()
		{
			if (_hasAppeared)
				return;
			_hasAppeared = true;
			OnAppearing();
			foreach (var page in ShownPages.ToList())
				page.SendAppearing();
		}

		internal void SendDisappearing()
		{
			if (!_hasAppeared)
				return;
			_hasAppeared = false;
			foreach (var page in ShownPages.ToList())
				page.SendDisappearing();
			OnDisappearing();
		}

		// Swaps a shown child page: the old one leaves the screen, the new one comes on if this page is on it.
		internal void Swap(Page oldPage, Page newPage)
		{
			if (!_hasAppeared)
				return;
			oldPage?.SendDisappearing();
			newPage?.SendAppearing();
		}

		public Task DisplayAlert(string title, string message, string cancel)
		{
			return Alert.Show(title, message, cancel);
		}

		public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
		{
			return await Alert.Show(title, message, accept, cancel) == accept;
		}

		public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
		{
			return Alert.Show(title, null, (buttons ?? new string[0]).Concat(new[] { destruction, cancel }).ToArray());
		}
	}

	// Phone hook: an open alert (Message set) or action sheet (Message null). Buttons are in the order the
	// app gave them (action sheet: its buttons, then destruction, then cancel); Answer completes the app's Task.
	public sealed class Alert
	{
		public static readonly List<Alert> Open = new List<Alert>();

		readonly TaskCompletionSource<string> _answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

		Alert(string title, string message, string[] buttons)
		{
			Title = title;
			Message = message;
			Buttons = buttons.Where(b => b != null).ToList();
		}

		public string Title { get; private set; }
		public string Message { get; private set; }
		public IReadOnlyList<string> Buttons { get; private set; }

		public void Answer(string button)
		{
			Open.Remove(this);
			_answer.TrySetResult(button);
		}

		internal static Task<string> Show(string title, string message, params string[] buttons)
		{
			var alert = new Alert(title, message, buttons);
			Open.Add(alert);
			return alert._answer.Task;
		}
	}

	[ContentProperty("Content")]
	public class ContentPage : Page
	{
		View _content;

		public View Content
		{
			get { return _content; }
			set { Release(_content); _content = value; Adopt(value); OnPropertyChanged(); }
		}

		public override IEnumerable<Element> LogicalChildren
		{
			get { return _content == null ? base.LogicalChildren : new Element[] { _content }.Concat(base.LogicalChildren); }
		}
	}

	[ContentProperty("Children")]
	public abstract class MultiPage<T> : Page where T : Page
	{
		T _currentPage;

		protected MultiPage()
		{
			Children = new ChildList<T>(p => { Adopt(p); ChildrenChanged(); }, p => { Release(p); ChildrenChanged(); });
		}

		public IList<T> Children { get; private set; }

		public T CurrentPage
		{
			get { return _currentPage; }
			set
			{
				if (_currentPage == value)
					return;
				var old = _currentPage;
				_currentPage = value;
				Swap(old, value);
				OnPropertyChanged();
				CurrentPageChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public event EventHandler CurrentPageChanged;

		public override IEnumerable<Element> LogicalChildren
		{
			get { return Children.Concat(base.LogicalChildren); }
		}

		internal override IEnumerable<Page> ShownPages
		{
			get { return _currentPage == null ? Enumerable.Empty<Page>() : new Page[] { _currentPage }; }
		}

		void ChildrenChanged()
		{
			if (_currentPage == null || !Children.Contains(_currentPage))
				CurrentPage = Children.FirstOrDefault();
		}
	}

	public class TabbedPage : MultiPage<Page>
	{
	}

	public class CarouselPage : MultiPage<ContentPage>
	{
	}

	public class MasterDetailPage : Page
	{
		Page _master, _detail;
		bool _isPresented;

		public Page Master
		{
			get { return _master; }
			set { var old = _master; Release(old); _master = value; Adopt(value); Swap(old, value); OnPropertyChanged(); }
		}

		public Page Detail
		{
			get { return _detail; }
			set { var old = _detail; Release(old); _detail = value; Adopt(value); Swap(old, value); OnPropertyChanged(); }
		}

		// True while the menu (Master) is open.
		public bool IsPresented
		{
			get { return _isPresented; }
			set { _isPresented = value; OnPropertyChanged(); }
		}

		public override IEnumerable<Element> LogicalChildren
		{
			get { return ShownPages.Concat(base.LogicalChildren); }
		}

		internal override IEnumerable<Page> ShownPages
		{
			get { return new[] { _master, _detail }.Where(p => p != null); }
		}
	}

	public class NavigationPage : Page
	{
		readonly List<Page> _stack = new List<Page>();

		public NavigationPage(Page root)
		{
			Push(root);
		}

		public Color BarBackgroundColor { get; set; }
		public Color BarTextColor { get; set; }

		public Page CurrentPage
		{
			get { return _stack.LastOrDefault(); }
		}

		internal IReadOnlyList<Page> Stack
		{
			get { return _stack; }
		}

		public override IEnumerable<Element> LogicalChildren
		{
			get { return _stack.Concat(base.LogicalChildren); }
		}

		internal override IEnumerable<Page> ShownPages
		{
			get { return _stack.Skip(_stack.Count - 1); }
		}

		internal void Push(Page page)
		{
			var old = CurrentPage;
			_stack.Add(page);
			Adopt(page);
			Swap(old, page);
			OnPropertyChanged(nameof(CurrentPage));
		}

		internal Page Pop()
		{
			if (_stack.Count < 2)
				return null;
			var page = CurrentPage;
			_stack.Remove(page);
			Swap(page, CurrentPage);
			OnPropertyChanged(nameof(CurrentPage));
			return page;
		}
	}

	public interface INavigation
	{
		IReadOnlyList<Page> NavigationStack { get; }
		IReadOnlyList<Page> ModalStack { get; }
		Task PushAsync(Page page);
		Task<Page> PopAsync();
		Task PushModalAsync(Page page);
		Task<Page> PopModalAsync();
	}

	// An element's Navigation: pushes go to the NavigationPage that holds it, modal pages to the Application.
	sealed class PageNavigation : INavigation
	{
		readonly Element _page;

		public PageNavigation(Element page)
		{
			_page = page;
		}

		NavigationPage Holder
		{
			get
			{
				for (Element e = _page; e != null; e = e.Parent)
				{
					if (e is NavigationPage)
						return (NavigationPage)e;
				}
				return null;
			}
		}

		NavigationPage RequiredHolder
		{
			get
			{
				var holder = Holder;
				if (holder == null)
					throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
				return holder;
			}
		}

		public IReadOnlyList<Page> NavigationStack
		{
			get { return Holder?.Stack ?? new Page[0]; }
		}

		public IReadOnlyList<Page> ModalStack
		{
			get { return Application.Current.ModalPages; }
		}

		/// <summary>
		/// The task comes back already complete, while in Xamarin.Forms it completes only once the
		/// push has finished.
		/// </summary>
		public Task PushAsync(Page page)
		{
			RequiredHolder.Push(page);
			return Task.CompletedTask;
		}

		public Task<Page> PopAsync()
		{
			return Task.FromResult(RequiredHolder.Pop());
		}

		public Task PushModalAsync(Page page)
		{
			Application.Current.PushModal(page);
			return Task.CompletedTask;
		}

		public Task<Page> PopModalAsync()
		{
			return Task.FromResult(Application.Current.PopModal());
		}
	}
}
