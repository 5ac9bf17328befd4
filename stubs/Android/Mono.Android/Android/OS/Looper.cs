// Stand-in of Android's main-thread message loop: one queue of timed messages, run by the thread that prepared it.
namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        readonly object gate = new();
        readonly List<(long When, long Seq, Action Action)> queue = new();
        long seq;
        bool quitting;

        public static Looper MainLooper { get; } = new();

        /// <summary>The thread that runs this loop (the main thread).</summary>
        public Thread? Thread { get; private set; }

        public bool IsCurrentThread => Thread == System.Threading.Thread.CurrentThread;

        /// <summary>Stand-in: how many messages the loop has run (the device watches it to see the loop come to rest).</summary>
        public long Dispatched { get; private set; }

        public static Looper? MyLooper() => MainLooper.IsCurrentThread ? MainLooper : null;

        /// <summary>Makes the calling thread the main thread (the stand-in allows doing it again, e.g. per test).</summary>
        public static void PrepareMainLooper() => MainLooper.Thread = System.Threading.Thread.CurrentThread;

        /// <summary>Runs the main loop on the calling thread until <see cref="Quit"/>.</summary>
        public static void Loop()
        {
            PrepareMainLooper();
            MainLooper.Run(() => false, false, Timeout.InfiniteTimeSpan);
        }

        public void Quit()
        {
            lock (gate) { quitting = true; Monitor.PulseAll(gate); }
        }

        /// <summary>Stand-in: on the calling thread (made the main thread), runs every message that is due, until none is.</summary>
        public void RunUntilIdle()
        {
            PrepareMainLooper();
            Run(() => false, true, Timeout.InfiniteTimeSpan);
        }

        /// <summary>Stand-in: on the calling thread (made the main thread), runs messages as they come until
        /// <paramref name="done"/> holds or the time is up; returns whether it holds.</summary>
        public bool RunUntil(Func<bool> done, TimeSpan timeout)
        {
            PrepareMainLooper();
            return Run(done, false, timeout);
        }

        internal void Enqueue(Action action, long delayMillis)
        {
            lock (gate)
            {
                var item = (SystemClock.UptimeMillis() + Math.Max(0, delayMillis), seq++, action);
                int i = queue.FindIndex(q => q.When > item.Item1);
                queue.Insert(i < 0 ? queue.Count : i, item);
                Monitor.PulseAll(gate);
            }
        }

        bool Run(Func<bool> done, bool untilIdle, TimeSpan timeout)
        {
            long deadline = timeout == Timeout.InfiniteTimeSpan ? long.MaxValue : SystemClock.UptimeMillis() + (long)timeout.TotalMilliseconds;
            while (true)
            {
                if (done()) return true;
                Action next;
                lock (gate)
                {
                    if (quitting) { quitting = false; return false; }
                    long now = SystemClock.UptimeMillis();
                    if (queue.Count > 0 && queue[0].When <= now)
                    {
                        next = queue[0].Action;
                        queue.RemoveAt(0);
                    }
                    else
                    {
                        if (untilIdle || now >= deadline) return done();
                        long wait = Math.Min(deadline, queue.Count > 0 ? queue[0].When : long.MaxValue) - now;
                        Monitor.Wait(gate, (int)Math.Min(wait, int.MaxValue));
                        continue;
                    }
                }
                next();
                Dispatched++;
            }
        }
    }

    public class Handler : Java.Lang.Object
    {
        public Handler(Looper looper) { Looper = looper; }
        public Looper Looper { get; }
        public bool Post(Action action) => PostDelayed(action, 0);
        public bool Post(Java.Lang.IRunnable r) => PostDelayed(r.Run, 0);
        public bool PostDelayed(Action action, long delayMillis) { Looper.Enqueue(action, delayMillis); return true; }
        public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis) => PostDelayed(r.Run, delayMillis);
    }

    public static class SystemClock
    {
        public static long UptimeMillis() => System.Environment.TickCount64;
    }
}
