/*
 * Home screen bound to a freshly initialized ReportingModel. Only the user-name label is bound to
 * the signed-in user's profile instead.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelroVik;

namespace ElbeRio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : ContentPage
	{
		ReportingModel _report = new ReportingModel();

		public HomePage()
		{
			InitializeComponent();
			_report.Init();
			this.BindingContext = _report;
			userName.BindingContext = CommonState.Account.UserProfile;
		}
	}
}
