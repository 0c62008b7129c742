// The namespace that TrainingPlanDetailsPage.xaml.cs imports; nothing in it is used.
namespace ElbeRio.Core
{
}
