using System;
using Microsoft.WindowsAzure.MobileServices;
using BelroVik;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace ElbeRio
{
	/// <summary>  
	/// Friends page  
	/// </summary>  
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FriendsPage : TabbedPage
	{
		/// <summary>  
		/// The _is loaded  
		/// </summary>  
		private bool _isLoaded;
		/// <summary>  
		/// The _is loading  
		/// </summary>  
		private bool _isLoading;

		/// <summary>  
		/// Initializes a new instance of the <see cref="FriendsPage"/> class.  
		/// </summary>  
		public FriendsPage()
		{
			this.InitializeComponent();
			this.UpdateToolbar();
		}

		/// <summary>  
		/// Updates the toolbar.  
		/// </summary>  
		private void UpdateToolbar()
		{
			// Clearing first keeps repeated calls from adding duplicate items.
			this.ToolbarItems.Clear();
			var settingsToolbarItem = new ToolbarItem(Properties.Resources.Settings, "ic_action_core_overflow.png", async () => {
				var action = await this.DisplayActionSheet(Properties.Resources.Menu.ToUpper(), Properties.Resources.Cancel.ToUpper(), null, Properties.Resources.Search.ToUpper());
				// The action sheet returns the chosen button's text, so this must match the
				// uppercased label; cancelling or dismissing leaves the current tab unchanged.
				if (action == Properties.Resources.Search.ToUpper())
				{
					this.CurrentPage = this.pageSearch;
				}
			});

			this.ToolbarItems.Add(settingsToolbarItem);
		}

		/// <summary>  
		/// Handles the ItemTapped event of the friendsView control.  
		/// </summary>  
		/// <param name="sender">The source of the event.</param>  
		/// <param name="e">The <see cref="ItemTappedEventArgs"/> instance containing the event data.</param>  
		private async void friendsView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			await this.UserClickedAction(e.Item as IUser);
		}

		/// <summary>  
		/// Called when [appearing].  
		/// </summary>  
		protected async override void OnAppearing()
		{
			base.OnAppearing();

			// Guards against reloading on every appearance and against a second load starting
			// while an earlier one is still awaiting, since this handler can run again before the
			// first finishes.
			if (!this._isLoaded && !this._isLoading)
			{
				this._isLoading = true;

				try
				{
					await CommonState.Account.Teams.RefreshAsync();

					this._isLoaded = true;

					this.friendsView.ItemsSource = CommonState.Account.Teams.Items;
					this.requestsView.ItemsSource = CommonState.Account.Teams.FriendRequests;

					await CommonState.Account.LoadNewUsersAsync();

					this.newUserView.ItemsSource = CommonState.Account.NewUsers;
				}
				catch (Exception)
				{
					// Any failure, including one from LoadNewUsersAsync after the teams loaded,
					// marks the page unloaded, so the next appearance repeats the whole sequence.
					this._isLoaded = false;
				}
				finally
				{
					// Cleared even on failure, so a failed load never blocks later retries.
					this._isLoading = false;
				}
			}
		}

		/// <summary>  
		/// Handles the SearchButtonPressed event of the searchBar control.  
		/// </summary>  
		/// <param name="sender">The source of the event.</param>  
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>  
		private async void searchBar_SearchButtonPressed(object sender, EventArgs e)
		{
			var searchString = this.searchBar.Text;

			// Blank or whitespace-only input keeps the previous results.
			if (!string.IsNullOrWhiteSpace(searchString))
			{
				this.foundUsersView.ItemsSource = await CommonState.Account.SearchAsync(searchString);
			}
		}
	}
}
