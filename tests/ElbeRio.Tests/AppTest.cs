using System;
using System.IO;
using BelroVik;
using Phone;
using Xamarin.Forms;

namespace ElbeRio.Tests
{
	/// <summary>
	/// Starts the app on the phone (stubs/Phone) with a fresh data folder, as a user starts it.
	/// </summary>
	public abstract class AppTest : IDisposable
	{
		protected readonly string Home;
		protected PhoneDriver Phone;
		protected string Screen;

		protected AppTest()
		{
			// Each test gets a fresh folder, so no test sees another's saved data.
			Home = Path.Combine(Path.GetTempPath(), "elberio-test-" + Guid.NewGuid().ToString("N"));
			Start(Home);
		}

		// A new start of the app (the process's static state is started again) on the data folder.
		protected string Start(string home)
		{
			Directory.CreateDirectory(home);
			Environment.SetEnvironmentVariable("ELBERIO_HOME", home);
			Alert.Open.Clear();
			PhoneDriver.RegisterDevices();
			CommonState.Init();
			Phone = new PhoneDriver();
			return Screen = Phone.Start();
		}

		// Runs the commands one after the other; returns the last screen.
		protected string Run(params string[] commands)
		{
			foreach (var command in commands)
				Screen = Phone.Run(command);
			return Screen;
		}

		public void Dispose()
		{
			try { Directory.Delete(Home, true); } catch (IOException) { }
		}
	}
}
