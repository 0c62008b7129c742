// The phone's main (UI) thread: a single-threaded loop of posted work. Set as the current SynchronizationContext,
// it runs async void handlers, await continuations and Device.BeginInvokeOnMainThread work of the app.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace Phone
{
	public sealed class MainLoop : SynchronizationContext
	{
		readonly BlockingCollection<Tuple<SendOrPostCallback, object>> _queue = new BlockingCollection<Tuple<SendOrPostCallback, object>>();
		int _operations, _waiting;

		// Called with each exception that posted work throws (the loop goes on).
		public Action<Exception> OnError { get; set; }

		// async void methods started on this loop and not finished yet.
		public int Operations => Volatile.Read(ref _operations);

		public override void Post(SendOrPostCallback d, object state) => _queue.Add(Tuple.Create(d, state));
		public override SynchronizationContext CreateCopy() => this;
		public override void OperationStarted() => Interlocked.Increment(ref _operations);
		public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

		// Makes this loop the context of the calling thread (the phone's main thread).
		public void Enter() => SetSynchronizationContext(this);

		// Runs the next posted piece of work, waiting up to timeout for one; false if none came.
		public bool RunOne(TimeSpan timeout)
		{
			Tuple<SendOrPostCallback, object> work;
			if (!_queue.TryTake(out work, timeout))
				return false;
			Enter();
			try
			{
				work.Item1(work.Item2);
			}
			catch (Exception e)
			{
				OnError?.Invoke(e);
			}
			return true;
		}

		// Keeps the loop running for this long (timers fire, awaited work comes back).
		public void RunFor(TimeSpan time)
		{
			var clock = Stopwatch.StartNew();
			for (var left = time; left > TimeSpan.Zero; left = time - clock.Elapsed)
				RunOne(left);
		}

		// Runs posted work until the loop is idle: nothing posted for `quiet` and no async void method running
		// unless it waits for the user (an open alert). Timers aside: methods still running when `limit` ran out
		// count as waiting for good from then on.
		public void RunUntilIdle(TimeSpan quiet, TimeSpan limit, Func<bool> waitsForUser)
		{
			var clock = Stopwatch.StartNew();
			while (clock.Elapsed < limit)
			{
				if (RunOne(TimeSpan.Zero))
					continue;
				_waiting = Math.Min(_waiting, Operations);
				bool busy = Operations > _waiting && !waitsForUser();
				if (RunOne(busy ? TimeSpan.FromMilliseconds(100) : quiet))
					continue;
				if (!busy)
					return;
			}
			_waiting = Operations;
		}
	}
}
