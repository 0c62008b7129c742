// The namespace that ActivityType.cs imports; nothing in it is used.
namespace ElbeRio.ViewModels
{
}
