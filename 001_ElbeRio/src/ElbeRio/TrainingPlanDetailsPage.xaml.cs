/*
 * Shows one training package and lets the user open its activities or start it. The constructor
 * keeps only the package's productId and looks up the user's own copy in MyPlans, so _plan is null
 * when the user has none. Tapping an activity resolves both the catalog package and the user's
 * copy, cloning the catalog one into MyPlans when it is free or a season pass is active. The start
 * button stops any running tracking and interval, then makes _plan the current plan, initializes
 * it and broadcasts "startTracking". The _isStarting flag keeps a second tap from running this
 * again while earlier awaits are still pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using BelroVik;
using Xamarin.Forms.Xaml;
using Plugin.Share;
using Microcharts;
using System.IO;
using SkiaSharp;
using System.Drawing;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using ElbeRio.Properties;

namespace ElbeRio
{
	public partial class TrainingPlanDetailsPage : TabbedPage
	{
		public TrainingPackage Plan { 
			get => _plan;
			set { _plan = value; }
		}
		TrainingPackage _plan = null;
		int _productId;
		ReportingModel _trainingReport = null;

		public static readonly BindableProperty CanStartProperty = BindableProperty.Create(nameof(CanStart), typeof(bool), typeof(TrainingPlanDetailsPage));
		public Boolean CanStart
		{
			get { return (Boolean)GetValue(CanStartProperty); }
			set { SetValue(CanStartProperty, value); }
		}

		bool _isMyPlan = false;
		bool _isStarting = false;

		public TrainingPlanDetailsPage(TrainingPackage plan)
		{			
			InitializeComponent();			
			_productId = plan.productId;
			// _plan is taken from MyPlans rather than from the argument, so the page works on the
			// user's owned copy or on nothing.
			_plan = CommonState.Account.Training.MyPlans.FirstOrDefault(p => p.productId == _productId);
			// A purchase only raises a change notification on IsValidLicense, so bindings read the
			// license state again.
			MessagingCenter.Subscribe<Licensing>(this, "productPurchased", (sender) =>
			{
				if (_plan != null)
				{
					_plan.NotifyPropertyChanged(nameof(ViewModel.IsValidLicense));
				}
			});
		}

		void reportView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
		}

		async void activitiesView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			try
			{
				var item = e.Item as TrainingPackage;
				if (item != null)
				{
					var activity = item.Current;
					if (activity != null)
					{
						// Both lookups use the tapped activity's productId, not the tapped item's,
						// so the activity can belong to another package.
						var product = CommonState.Account.Training.Packages.FirstOrDefault(p => p.productId == activity.productId);
						var existingProduct = CommonState.Account.Training.MyPlans.FirstOrDefault(p => p.productId == activity.productId);

						if ((product != null) && (existingProduct == null))
						{
							if ((product.isFree || CommonState.License.IsActiveSeasonPass))
							{
								try
								{
									// A JSON round trip gives an independent copy, so the catalog
									// package is left unchanged. Setting id to 0, isOwned and
									// userId turns it into a new user-owned plan. The save and
									// cloud merge are not awaited.
									TrainingPackage clonedPlan = JsonConvert.DeserializeObject<TrainingPackage>(JsonConvert.SerializeObject(product));
									clonedPlan.id = 0;
									clonedPlan.isOwned = true;
									clonedPlan.userId = CommonState.Account.UserProfile.userId;
									CommonState.Account.Training.MyPlans.Add(clonedPlan);
									CommonState.Account.Training.SaveMyPlansAsync();
									CommonState.Account.Training.MergePackageCloudAsync(clonedPlan);

									// Searching MyPlans again makes the owned branch below use the
									// new copy. If cloning throws, existingProduct stays null and
									// the catalog branch runs instead.
									existingProduct = CommonState.Account.Training.MyPlans.FirstOrDefault(p => p.productId == activity.productId);
								}
								catch { }
							}
						}

						var activityType = CommonState.Activity.Items.FirstOrDefault(a => a.activityTypeId == activity.activityTypeId);
						if (existingProduct != null)
						{
                            // User already owns a compatible product
							if ((existingProduct.isFree) || (CommonState.License.IsActiveSeasonPass) || (existingProduct != null && existingProduct.isOwned))
							{

								// Activities of type 50001 record one unit of progress and open
								// their URL. Other types open that day's details for the tapped
								// item's user, titled with the day, short month and year.
								if (activity.activityTypeId == 50001)
								{
									CommonState.Account.Training.AddProgressAsync(existingProduct, activity, DateTimeOffset.Now, 1);
									Device.OpenUri(new System.Uri(activity.activityUrl));
								}
								else
								{
									this.Navigation.PushAsync(new DayDetailsPage(item.userId, activity.startDate) { Title = activity.startDate.ToString("dd MMM yyyy") });
								}
							}
							else
							{
								// Reached when the plan is neither free nor owned and there is no
								// season pass.
								await this.Navigation.PushAsync(new StorePage());
							}
						}
						else if (product != null)
						{
							// User does not own any compatible product
							if ((product.isFree || CommonState.License.IsActiveSeasonPass) || (product != null && product.isOwned))
							{
								if (activity.activityTypeId == 50001)
								{
									CommonState.Account.Training.AddProgressAsync(product, activity, DateTimeOffset.Now, 1);
									Device.OpenUri(new System.Uri(activity.activityUrl));
								}
								else
								{
									this.Navigation.PushAsync(new DayDetailsPage(item.userId, activity.startDate) { Title = activity.startDate.ToString("dd MMM yyyy") });
								}
                            }
							else
							{
								await this.Navigation.PushAsync(new StorePage());
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLine(ex);
			}
		}

		/// <summary>
		/// Replaces the panel's contents with one 40×40 image per file name, in list order. An
		/// empty list leaves the panel empty.
		/// </summary>
		void UpdateActivityList(StackLayout panel, IEnumerable<String> activityList)
		{
			panel.Children.Clear();
			foreach (var image in activityList)
			{
				panel.Children.Add(new Image { Source = ImageSource.FromFile(image), HeightRequest = 40, WidthRequest = 40, Aspect = Aspect.AspectFit, BackgroundColor = AppConstants.AppFrameworkLeaderColor });
			}
		}

		async void buyPassButton_Click(System.Object sender, System.EventArgs e)
		{
			await this.Navigation.PushAsync(new StorePage());
		}

		async void startButton_Click(System.Object sender, System.EventArgs e)
		{
			if (_isStarting)
				return;

			// Without a season pass this returns before _isStarting is set, so the flag stays
			// false.
			if (!CommonState.License.IsActiveSeasonPass)
			{
				await this.Navigation.PushAsync(new StorePage());
				return;
			}

			if (CommonState.IsTrackingOn)
			{
				var answer = await this.DisplayAlert(Properties.Resources.Warning, Properties.Resources.WorkoutInProgressStop, Properties.Resources.OK, Properties.Resources.Cancel);
				if (!answer)
					return;

				// Tracking is stopped only after the user confirms. Cancelling leaves the running
				// workout untouched.
				await CommonState.LocationData.SetTrackingStartedAsync(false, false);
			}

			// if there is still a workout running or open, stop and close it out.
			if (CommonState.Account.Training.CurrentInterval != null)
			{
				// The interval is stopped and cleared so the new plan begins without a leftover
				// interval.
				CommonState.Account.Training.CurrentInterval.Stop();
				CommonState.Account.Training.CurrentInterval = null;
			}
            
			_isStarting = true;
			// This path needs _plan to be non-null and marked as the user's plan. Otherwise the
			// else branch reads _plan's fields directly.
			if ((_plan != null) && (_isMyPlan) && (!_plan.IsComplete))
			{
				CommonState.Account.Training.CurrentPlan = _plan;
				await CommonState.Account.Training.InitCurrentPlanAsync();
				MessagingCenter.Send<Page, object[]>(this, "startTracking", new object[] { _plan });
			}
            else 
				if (CommonState.License.IsActiveSeasonPass || _plan.isOwned || _plan.isFree)
			{
				// A completed plan is never restarted, so the tap does nothing.
				if (!_plan.IsComplete)
				{
					CommonState.Account.Training.CurrentPlan = _plan;
					await CommonState.Account.Training.InitCurrentPlanAsync();
					MessagingCenter.Send<Page, object[]>(this, "startTracking", new object[] { _plan });
				}
			}
			_isStarting = false;
		}
	}
}
