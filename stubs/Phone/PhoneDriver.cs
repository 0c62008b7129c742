// The phone: does the host's part (data folder, devices, backend, `new App()`, start) on a single-threaded main
// loop, then plays the user: each command acts on the screen and returns what the phone printed and shows.
// Program.cs feeds it stdin; tests drive the app through it the same way.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BelroVik;
using ElbeRio;
using Xamarin.Forms;

namespace Phone
{
	public class PhoneDriver
	{
		static int _apiPort;
		static bool _devicesRegistered;
		readonly MainLoop _loop = new MainLoop();

		// How long the loop must stay empty before the screen is shown; the longest it waits for the app to settle.
		public TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(50);
		public TimeSpan SettleLimit { get; set; } = TimeSpan.FromSeconds(5);

		public MainLoop Loop => _loop;
		public int ApiPort => _apiPort;
		public PhoneGps Gps => (PhoneGps)DependencyService.Get<ILocationProvider>();
		public PhoneStepCounter StepCounter => (PhoneStepCounter)DependencyService.Get<IStepProvider>();
		public PhoneAccelerometer Accelerometer => (PhoneAccelerometer)DependencyService.Get<IAccelerometerProvider>();
		public PhoneCamera Camera => (PhoneCamera)Plugin.Media.CrossMedia.Current;
		public PhoneSpeech Speech => (PhoneSpeech)DependencyService.Get<ISpeak>();

		// Starts the app; returns what it printed and the first screen.
		public string Start()
		{
			return Do(() =>
			{
				Environment.SetEnvironmentVariable("ELBERIO_HOME", Stubs.StubHome.Folder);
				Directory.CreateDirectory(Stubs.StubHome.Folder);
				RegisterDevices();
				StartBackend();
				new App();
				Application.Current.SendStart();
				return null;
			});
		}

		// Runs one command line; returns what the phone printed and the screen after it (null for `quit`).
		public string Run(string command)
		{
			var line = command.Trim();
			int space = line.IndexOf(' ');
			var verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
			var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			if (verb == "quit")
				return null;
			return Do(() =>
			{
				switch (verb)
				{
					case "tap": return Tap(rest);
					case "doubletap":
						var twice = Best(CurrentScreen().DoubleTaps, t => t.Texts, rest);
						if (twice == null)
							return "? nothing to double-tap on screen matches '" + rest + "'";
						twice.Act();
						return null;
					case "type": return Type(rest);
					case "pick": return Pick(rest);
					case "toggle": return Toggle(rest);
					case "set": return Set(rest);
					case "back": return Back();
					case "menu": return Menu();
					case "gps": return Gps3(rest);
					case "accel":
						var g = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToList();
						if (g.Count != 3)
							return "? accel X Y Z (in g)";
						Accelerometer.Feed(g[0], g[1], g[2]);
						return null;
					case "network":
						Plugin.Connectivity.CrossConnectivity.Current.IsConnected = rest == "on";
						return null;
					case "steps":
						StepCounter.Walk(int.Parse(rest, CultureInfo.InvariantCulture));
						return null;
					case "photo":
						Camera.NextPhoto = Path.GetFullPath(rest);
						return null;
					case "wait":
						_loop.RunFor(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture)));
						return null;
					default:
						return "? unknown command: " + line + " (tap, doubletap, type, pick, toggle, set, back, menu, gps, accel, network, steps, photo, wait, quit)";
				}
			});
		}

		public static void RegisterDevices()
		{
			if (_devicesRegistered)
				return;
			_devicesRegistered = true;
			DependencyService.Register<PhoneLocale>();
			DependencyService.Register<PhoneSpeech>();
			DependencyService.Register<PhoneGps>();
			DependencyService.Register<PhoneStepCounter>();
			DependencyService.Register<PhoneAccelerometer>();
			Plugin.Media.CrossMedia.Current = new PhoneCamera();
		}

		// The backend stand-in listens on a free 127.0.0.1 port (one per process); the app finds it through
		// ELBERIO_API_ROUTES (CommonState.API_ROUTES).
		static void StartBackend()
		{
			if (_apiPort != 0)
				return;
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			_apiPort = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Environment.SetEnvironmentVariable("ELBERIO_API_ROUTES", "http://127.0.0.1:" + _apiPort + "/");
			StartRoutesApi(_apiPort);
		}

		// The routes REST API stand-in (stubs/RoutesApi) on the port chosen above: it checks the app's key and knows
		// the activities by the app's canonical names.
		static void StartRoutesApi(int port)
		{
			Stubs.RoutesApi.Start(port, () => CommonState.API_ROUTES_KEY,
				name => CommonState.Activity.Items.FirstOrDefault(a => a.canonicalName == name)?.activityTypeId);
		}

		// Runs an action on the main loop, lets the app settle, and returns what was printed, then the screen.
		string Do(Func<string> action)
		{
			var printed = new StringWriter();
			var output = TextWriter.Synchronized(printed);
			var console = Console.Out;
			var context = SynchronizationContext.Current;
			Console.SetOut(output);
			_loop.Enter();
			_loop.OnError = e => output.Write(Describe(e));
			try
			{
				try
				{
					var message = action();
					if (message != null)
						output.WriteLine(message);
				}
				catch (Exception e)
				{
					output.Write(Describe(e));
				}
				_loop.RunUntilIdle(Quiet, SettleLimit, () => Alert.Open.Count > 0);
				try
				{
					output.Write(CurrentScreen());
				}
				catch (Exception e)
				{
					output.Write(Describe(e));
				}
			}
			finally
			{
				Console.SetOut(console);
				SynchronizationContext.SetSynchronizationContext(context);
			}
			return printed.ToString();
		}

		static Screen CurrentScreen() => new Screen(Application.Current?.TopPage);

		static string Describe(Exception e)
		{
			var text = new StringBuilder("! " + e.GetType().Name + ": " + e.Message + Environment.NewLine);
			var inner = e;
			while (inner.InnerException != null)
			{
				inner = inner.InnerException;
				text.AppendLine("!   inner " + inner.GetType().Name + ": " + inner.Message);
			}
			foreach (var frame in (inner.StackTrace ?? "").Split('\n').Take(4))
				text.AppendLine("!   " + frame.Trim());
			return text.ToString();
		}

		string Tap(string text)
		{
			if (text.Length == 0)
				return "? tap TEXT";
			foreach (var alert in Enumerable.Reverse(Alert.Open).ToList())
			{
				var button = Best(alert.Buttons, b => new[] { b }, text);
				if (button != null)
				{
					alert.Answer(button);
					return null;
				}
			}
			var target = Best(CurrentScreen().Targets, t => t.Texts, text);
			if (target == null)
				return "? nothing to tap on screen matches '" + text + "'";
			target.Act();
			return null;
		}

		string Type(string rest)
		{
			var screen = CurrentScreen();
			var found = new[] { true, false }.SelectMany(exact => Splits(rest).Select(split =>
				new { Field = Field(screen, split.Key, exact, f => f is InputView || f is EntryCell), Text = split.Value }))
				.FirstOrDefault(f => f.Field != null);
			if (found == null)
				return "? no text field on screen matches '" + rest + "'";
			if (found.Field is EntryCell)
				((EntryCell)found.Field).Text = found.Text;
			else
				((InputView)found.Field).Text = found.Text;
			(found.Field as Entry)?.SendCompleted();
			(found.Field as Editor)?.SendCompleted();
			(found.Field as SearchBar)?.SendSearchButtonPressed();
			return null;
		}

		string Pick(string rest)
		{
			var screen = CurrentScreen();
			var found = new[] { true, false }.SelectMany(exact => Splits(rest).Where(s => s.Value.Length > 0).Select(split =>
			{
				var picker = (Picker)Field(screen, split.Key, exact, f => f is Picker);
				return new { Picker = picker, Item = picker == null ? null : Best(picker.Items, i => new[] { i }, split.Value) };
			})).FirstOrDefault(f => f.Item != null);
			if (found == null)
				return "? no picker on screen with an item matching '" + rest + "'";
			found.Picker.SelectedIndex = found.Picker.Items.IndexOf(found.Item);
			return null;
		}

		string Toggle(string name)
		{
			var screen = CurrentScreen();
			Func<Element, bool> kind = f => f is Switch || f is SwitchCell;
			var field = Field(screen, name, true, kind) ?? Field(screen, name, false, kind);
			if (field == null)
				return "? no switch on screen matches '" + name + "'";
			if (field is Switch)
				((Switch)field).IsToggled = !((Switch)field).IsToggled;
			else
				((SwitchCell)field).On = !((SwitchCell)field).On;
			return null;
		}

		// Sets a stepper's value, a date picker's date (yyyy-MM-dd) or a time picker's time (hh:mm), as the user's taps would.
		string Set(string rest)
		{
			var screen = CurrentScreen();
			Func<Element, bool> kind = f => f is Stepper || f is DatePicker || f is TimePicker;
			var found = new[] { true, false }.SelectMany(exact => Splits(rest).Where(s => s.Value.Length > 0).Select(split =>
				new { Field = Field(screen, split.Key, exact, kind), Value = split.Value })).FirstOrDefault(f => f.Field != null);
			if (found == null)
				return "? no stepper, date or time on screen matches '" + rest + "'";
			if (found.Field is Stepper)
				((Stepper)found.Field).Value = double.Parse(found.Value, CultureInfo.InvariantCulture);
			else if (found.Field is DatePicker)
				((DatePicker)found.Field).Date = DateTime.ParseExact(found.Value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
			else
				((TimePicker)found.Field).Time = TimeSpan.ParseExact(found.Value, @"h\:mm", CultureInfo.InvariantCulture);
			return null;
		}

		// Android's back key: closes the menu, else goes back in the navigation on screen, else closes the modal page.
		string Back()
		{
			// This never calls the page's SendBackButtonPressed, so a page's OnBackButtonPressed
			// override is not asked and cannot stop the back. Under Xamarin.Forms on Android, the
			// back key asks the page first.
			var top = Application.Current?.TopPage;
			var pages = Screen.Shown(top).ToList();
			var menu = pages.OfType<MasterDetailPage>().FirstOrDefault(md => md.IsPresented);
			var navigation = pages.OfType<NavigationPage>().LastOrDefault(n => n.Navigation.NavigationStack.Count > 1);
			if (menu != null)
				menu.IsPresented = false;
			else if (navigation != null)
				navigation.Navigation.PopAsync();
			else if (top != null && top.Navigation.ModalStack.Count > 0)
				top.Navigation.PopModalAsync();
			else
				return "? back: already on the first page";
			return null;
		}

		string Menu()
		{
			var menu = Screen.Shown(Application.Current?.TopPage).OfType<MasterDetailPage>().FirstOrDefault();
			if (menu == null)
				return "? no menu on this page";
			menu.IsPresented = true;
			return null;
		}

		string Gps3(string rest)
		{
			var parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToList();
			if (parts.Count != 3)
				return "? gps LAT LON ALT";
			Gps.Feed(parts[0], parts[1], parts[2]);
			return null;
		}

		// A field named so: exactly (placeholder, title, label next to it, StyleId or x:Name) or containing the name.
		static Element Field(Screen screen, string name, bool exact, Func<Element, bool> kind)
		{
			return screen.Fields.Where(kind).FirstOrDefault(f => exact
				? Screen.Names(f).Any(n => string.Equals(n?.Trim(), name, StringComparison.OrdinalIgnoreCase)) || Screen.IsNamed(f, name)
				: Screen.Names(f).Any(n => n != null && n.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0));
		}

		// "FIELD VALUE" split at each space, the longest FIELD first (a field's name may hold spaces).
		static IEnumerable<KeyValuePair<string, string>> Splits(string rest)
		{
			yield return new KeyValuePair<string, string>(rest, "");
			for (int i = rest.Length - 1; i > 0; i--)
			{
				if (rest[i] == ' ')
					yield return new KeyValuePair<string, string>(rest.Substring(0, i).Trim(), rest.Substring(i + 1));
			}
		}

		// The first item with a text equal to TEXT (case ignored), else the first with a text containing it.
		static T Best<T>(IEnumerable<T> items, Func<T, IEnumerable<string>> texts, string text) where T : class
		{
			var list = items.ToList();
			return list.FirstOrDefault(i => texts(i).Any(t => t != null && string.Equals(t.Trim(), text, StringComparison.OrdinalIgnoreCase)))
				?? list.FirstOrDefault(i => texts(i).Any(t => t != null && t.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0));
		}
	}
}
