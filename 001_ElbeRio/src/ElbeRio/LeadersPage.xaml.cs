/*
 * Builds the leaderboard each time the page appears. For every distinct activity group it queries
 * the leaderboard table and shows that group's rows as a section. A tapped row goes to the shared
 * UserClickedAction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelroVik;

namespace ElbeRio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LeadersPage : ContentPage
	{
		public LeadersPage()
		{
			InitializeComponent();
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			// the friends, to mark them among the leaders
			await CommonState.Account.Teams.RefreshAsync();

			// one list of leaders for each activity group, best ranked first
			var groups = new List<KeyedList<ActivityGrouping, LeaderboardActivity>>();
			// Groups sharing an id are merged, and the first one's name is used for the section.
			foreach (var group in CommonState.Activity.Groups.GroupBy(g => g.activityGroupId))
			{
				int groupId = group.Key;
				var grouping = new ActivityGrouping { activityGroupId = groupId, groupName = group.First().groupName };
				try
				{
					// One query per group, each awaited in turn, so the list is set only after
					// every group has been tried.
					var leaders = await CommonState._leaderboardActivityTable.Where(l => l.activityGroupId == groupId).ToListAsync();
					// Ascending totalRank, so rank 1 comes before rank 2.
					grouping.Leaders = new ObservableCollection<LeaderboardActivity>(leaders.OrderBy(l => l.totalRank));
				}
				catch (Exception ex)
				{
					// A failed query is logged, and the group is still added, with Leaders as the
					// new ActivityGrouping left it.
					Logger.WriteLine(ex);
				}
				groups.Add(new KeyedList<ActivityGrouping, LeaderboardActivity>(grouping, grouping.Leaders));
			}
			leadersView.ItemsSource = groups;
		}

		async void leadersView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			await this.UserClickedAction(e.Item as IUser);
		}
	}
}
