/*
 * When the page appears, it resolves the plan to show, recalculates that plan's schedule and binds
 * the plan and a new report model to the page. The plan is either one already held or the package
 * matching the product id.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BelroVik;


namespace ElbeRio
{
    public partial class TrainingPlanDetailsPage : TabbedPage
    {
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // A plan already held is marked as the user's own, and its schedule is recalculated
            // with the true flag.
            if (_plan != null)
            {
                await CommonState.Account.Training.RecalculatePlanScheduleAsync(_plan, true);
	            _isMyPlan = true;
            }
            else
            {
                _plan = CommonState.Account.Training.Packages.FirstOrDefault(p => p.productId == _productId);

                // An active season pass or a free package adds the plan to the user's plans;
                // otherwise only its schedule is recalculated, with the false flag.
                if (CommonState.License.IsActiveSeasonPass || _plan.isFree)
                {
                    CommonState.Account.Training.AddToMyPlans(_plan, false);
                    // Recalculation is skipped when the package is already the current plan.
                    if (CommonState.Account.Training.CurrentPlan != _plan)
			            await CommonState.Account.Training.RecalculatePlanScheduleAsync(_plan, true);
	                _isMyPlan = true;
                }
                else
                {
                    if (CommonState.Account.Training.CurrentPlan != _plan)
                        await CommonState.Account.Training.RecalculatePlanScheduleAsync(_plan, false);
                }
            }

            if (_plan != null)
            {
                // Each appearance builds a fresh report model for the report view, while the page
                // itself binds to the plan.
                _trainingReport = new ReportingModel();
                _trainingReport.InitTrainingPlan(_plan);

                reportView.BindingContext = _trainingReport;
                BindingContext = _plan;
            }

	        // This runs whether or not a plan was resolved.
	        CommonState.Account.Training.NotifyPropertiesChanged();
        }
    }
}
