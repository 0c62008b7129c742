// Stand-in for Plugin.Connectivity (not served here): whether the phone has a network; the phone's user switches it
// (`network on|off`). The phone starts with the network on.
namespace Plugin.Connectivity
{
	public static class CrossConnectivity
	{
		public static Connectivity Current { get; } = new Connectivity();
	}

	public class Connectivity
	{
		public bool IsConnected { get; set; } = true;
	}
}
