// Stand-in for Xamarin.Forms (not served here): MessagingCenter, DependencyService, Device and Command.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
	// As in Xamarin.Forms, a message reaches the subscriptions made with the same message text and the same
	// type arguments (TSender, TArgs) as the Send call, whatever the sender's runtime type.
	public static class MessagingCenter
	{
		sealed class Subscription
		{
			public WeakReference Subscriber;
			public object Source;
			public Action<object, object> Callback;
		}

		static readonly Dictionary<Tuple<string, Type, Type>, List<Subscription>> _subscriptions =
			new Dictionary<Tuple<string, Type, Type>, List<Subscription>>();

		public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null)
			where TSender : class
		{
			Add(subscriber, message, typeof(TSender), null, source, (s, a) => callback((TSender)s));
		}

		public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null)
			where TSender : class
		{
			Add(subscriber, message, typeof(TSender), typeof(TArgs), source, (s, a) => callback((TSender)s, (TArgs)a));
		}

		public static void Send<TSender>(TSender sender, string message) where TSender : class
		{
			Deliver(message, typeof(TSender), null, sender, null);
		}

		public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
		{
			Deliver(message, typeof(TSender), typeof(TArgs), sender, args);
		}

		static void Add(object subscriber, string message, Type senderType, Type argsType, object source, Action<object, object> callback)
		{
			var key = Tuple.Create(message, senderType, argsType);
			List<Subscription> list;
			if (!_subscriptions.TryGetValue(key, out list))
				_subscriptions[key] = list = new List<Subscription>();
			list.Add(new Subscription { Subscriber = new WeakReference(subscriber), Source = source, Callback = callback });
		}

		static void Deliver(string message, Type senderType, Type argsType, object sender, object args)
		{
			List<Subscription> list;
			if (!_subscriptions.TryGetValue(Tuple.Create(message, senderType, argsType), out list))
				return;
			list.RemoveAll(s => !s.Subscriber.IsAlive);
			foreach (var s in list.ToList())
			{
				if (s.Source == null || s.Source == sender)
					s.Callback(sender, args);
			}
		}
	}

	// Get<T> gives one shared instance of the registered class that implements T (null when none is registered).
	public static class DependencyService
	{
		static readonly List<Type> _types = new List<Type>();
		static readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

		public static void Register<T>() where T : class
		{
			_types.Add(typeof(T));
		}

		public static T Get<T>() where T : class
		{
			object instance;
			if (!_instances.TryGetValue(typeof(T), out instance))
			{
				var type = _types.LastOrDefault(t => typeof(T).IsAssignableFrom(t));
				if (type == null)
					return null;
				_instances[typeof(T)] = instance = Activator.CreateInstance(type);
			}
			return (T)instance;
		}
	}

	public static class Device
	{
		public const string iOS = "iOS";
		public const string Android = "Android";

		// The app runs as its Android build.
		public static string RuntimePlatform
		{
			get { return Android; }
		}

		public static double GetNamedSize(NamedSize size, Type targetElementType)
		{
			switch (size)
			{
				case NamedSize.Micro: return 10;
				case NamedSize.Medium: return 17;
				case NamedSize.Large: return 22;
				default: return 14;
			}
		}

		// The phone shows what the app opens.
		public static void OpenUri(Uri uri)
		{
			Console.WriteLine("OPEN: " + uri);
		}

		// Posts to the main loop (the one the Application was created on, else the caller's).
		public static void BeginInvokeOnMainThread(Action action)
		{
			var context = Application.Current?.MainContext ?? SynchronizationContext.Current;
			if (context == null)
				action();
			else
				context.Post(_ => action(), null);
		}
	}

	public class Command : ICommand
	{
		readonly Action<object> _execute;

		public Command(Action execute) : this(o => execute())
		{
		}

		public Command(Action<object> execute)
		{
			_execute = execute;
		}

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
		{
			return true;
		}

		public void Execute(object parameter)
		{
			_execute(parameter);
		}
	}

	public sealed class Command<T> : Command
	{
		public Command(Action<T> execute) : base(o => execute((T)o))
		{
		}
	}
}
