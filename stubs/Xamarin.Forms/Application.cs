// Stand-in for Xamarin.Forms (not served here): the Application with its main page and modal pages.
// The phone starts it with SendStart; the main loop it was created on is where Device posts work.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Xamarin.Forms
{
	public class Application : Element
	{
		readonly List<Page> _modalPages = new List<Page>();
		Page _mainPage;
		ResourceDictionary _resources;
		bool _started;

		public Application()
		{
			Current = this;
			MainContext = SynchronizationContext.Current;
		}

		public static Application Current { get; set; }

		internal SynchronizationContext MainContext { get; private set; }

		// A new main page replaces the modal pages too (as the platform does when the root page changes).
		public Page MainPage
		{
			get { return _mainPage; }
			set
			{
				if (_mainPage == value)
					return;
				var old = TopPage;
				foreach (var page in _modalPages.Concat(new[] { _mainPage }).ToList())
					Release(page);
				_modalPages.Clear();
				_mainPage = value;
				Adopt(value);
				if (_started)
				{
					old?.SendDisappearing();
					value?.SendAppearing();
				}
				OnPropertyChanged();
			}
		}

		public ResourceDictionary Resources
		{
			get { return _resources ?? (_resources = new ResourceDictionary()); }
			set { _resources = value; }
		}

		internal IReadOnlyList<Page> ModalPages
		{
			get { return _modalPages; }
		}

		public override IEnumerable<Element> LogicalChildren
		{
			get { return new[] { _mainPage }.Where(p => p != null).Concat(_modalPages); }
		}

		// Phone hook: the page on screen (the top modal page, else MainPage); walk down from it with LogicalChildren.
		public Page TopPage
		{
			get { return _modalPages.LastOrDefault() ?? _mainPage; }
		}

		internal void PushModal(Page page)
		{
			var old = TopPage;
			_modalPages.Add(page);
			Adopt(page);
			if (_started)
			{
				old?.SendDisappearing();
				page.SendAppearing();
			}
		}

		internal Page PopModal()
		{
			if (_modalPages.Count == 0)
				throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
			var page = _modalPages[_modalPages.Count - 1];
			_modalPages.Remove(page);
			if (_started)
			{
				page.SendDisappearing();
				TopPage?.SendAppearing();
			}
			return page;
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnSleep()
		{
		}

		protected virtual void OnResume()
		{
		}

		// Phone hook: the app is started (its page comes on screen).
		public void SendStart()
		{
			_started = true;
			OnStart();
			TopPage?.SendAppearing();
		}
	}
}
