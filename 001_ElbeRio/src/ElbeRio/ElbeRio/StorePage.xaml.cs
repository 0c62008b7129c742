/*
 * Shows the store screen and keeps it in step with the shared license object. Buy buttons start a
 * spinner and a purchase. Licensing stops the spinner through the "productPurchased" or
 * "purchaseCancelled" MessagingCenter messages, and a completed purchase also shows an alert. Each
 * time the page appears while online, the license is reloaded from the cloud, then refreshed from
 * the store, and "IsLicensed" is announced to bound views.
 */
using BelroVik;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StorePage : ContentPage
	{
		public StorePage ()
		{
			InitializeComponent ();
            // Bindings in the page's markup read the shared license object directly, so changes to
            // it show without further code here.
            this.BindingContext = CommonState.License;
            // The spinner turned on by the buy handlers is turned off only by one of these two
            // messages.
            MessagingCenter.Subscribe<Licensing>(this, "productPurchased", async (sender) =>
               {
                   progress.IsRunning = false;
                   await DisplayAlert(ElbeRio.Properties.Resources.License, ElbeRio.Properties.Resources.MsgAccessPremiumContent, ElbeRio.Properties.Resources.OK);
               });
            MessagingCenter.Subscribe<Licensing>(this, "purchaseCancelled", (sender) =>
            {
                progress.IsRunning = false;
            });
            // Promotions are loaded only when none are held yet, so reopening the page does not
            // reload them.
            if (CommonState.License.Promotion == null)
                CommonState.License.LoadPromotions();
		}

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (CommonState.IsOnline)
            {
                // The cloud state is loaded first and the store update runs after it, so the
                // store's result is the one left in place.
                await CommonState.License.LoadFromCloudAsync();
                await CommonState.License.UpdateFromStoreAsync();
                // This is raised after both updates so that views bound to the license status read
                // the final value.
                CommonState.Settings.NotifyChanged("IsLicensed");
            }
        }


		async void buyMonthly_Clicked(object sender, EventArgs e)
		{
            progress.IsRunning = true;

            CommonState.License.BuyProduct(Licensing.ElbeRio1Month);
		}

        async void buyYearly_Clicked(object sender, EventArgs e)
        {
            progress.IsRunning = true;

            CommonState.License.BuyProduct(Licensing.ElbeRio1Year);
        }


        void Terms_Clicked(object sender, System.EventArgs e)
        {
            // The path is appended as plain text, so a site value such as "x/" would yield
            // "x//terms.html".
            Device.OpenUri(new Uri(CommonState.webSite + "/terms.html"));
        }
        void Privacy_Clicked(object sender, System.EventArgs e)
        {
            Device.OpenUri(new Uri(CommonState.webSite + "/privacy.html"));
        }

        async void LicenseOk_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Any exception from leaving the page is caught and ignored, and the user stays on
                // the store page.
                await Navigation.PopAsync();
            }
            catch
            {
            }
        }
    }
}
