// Stand-in for Android.OS's Handler, Looper, Message and HandlerThread: queues of work that the device runs.
using System;
using System.Collections.Generic;
using Java.Lang;

namespace Android.OS
{
    public class Looper : Java.Lang.Object
    {
        private static long now;
        private static long sequence;
        private readonly List<(long When, long Seq, Message Message)> queue = new List<(long, long, Message)>();

        public static Looper MainLooper { get; } = new Looper();

        /// <summary>Stub-only: the virtual clock (milliseconds) delayed work becomes due by.</summary>
        public static long Now => System.Threading.Interlocked.Read(ref now);

        /// <summary>Stub-only: the device moves the virtual clock on (then calls RunPending).</summary>
        public static void Advance(TimeSpan time) => System.Threading.Interlocked.Add(ref now, (long)time.TotalMilliseconds);

        /// <summary>Stub-only: the device runs every queued item that is due, in order, including ones they post that are due.</summary>
        public void RunPending()
        {
            while (true)
            {
                Message next;
                lock (queue)
                {
                    var index = -1;
                    for (var i = 0; i < queue.Count; i++)
                        if (queue[i].When <= Now && (index < 0 || queue[i].When < queue[index].When || (queue[i].When == queue[index].When && queue[i].Seq < queue[index].Seq)))
                            index = i;
                    if (index < 0) return;
                    next = queue[index].Message;
                    queue.RemoveAt(index);
                }
                next.Target.DispatchMessage(next);
            }
        }

        internal void Enqueue(Message message, long delayMillis)
        {
            lock (queue) queue.Add((Now + System.Math.Max(0, delayMillis), System.Threading.Interlocked.Increment(ref sequence), message));
        }

        internal void Remove(Predicate<Message> match)
        {
            lock (queue) queue.RemoveAll(item => match(item.Message));
        }

        internal void Clear()
        {
            lock (queue) queue.Clear();
        }
    }

    public class Message : Java.Lang.Object
    {
        public int What { get; set; }
        public Java.Lang.Object Obj { get; set; }
        public Handler Target { get; set; }
        internal Action Callback;
        internal IRunnable Runnable;

        public static Message Obtain(Handler h, int what) => new Message { Target = h, What = what };
        public static Message Obtain(Handler h, int what, Java.Lang.Object obj) => new Message { Target = h, What = what, Obj = obj };
    }

    public class Handler : Java.Lang.Object
    {
        private readonly Looper looper;
        private readonly Action<Message> handler;

        public Handler(Looper looper) { this.looper = looper; }
        /// <summary>
        /// Always the main looper here; Android uses the calling thread's looper and throws if it
        /// has none.
        /// </summary>
        public Handler(Action<Message> handler) { looper = Looper.MainLooper; this.handler = handler; }

        public Looper Looper => looper;

        public virtual void HandleMessage(Message msg) => handler?.Invoke(msg);

        public void DispatchMessage(Message msg)
        {
            if (msg.Callback != null) msg.Callback();
            else if (msg.Runnable != null) msg.Runnable.Run();
            else HandleMessage(msg);
        }

        public bool Post(Action action) => PostDelayed(action, 0);
        public bool Post(IRunnable r) => PostDelayed(r, 0);

        public bool PostDelayed(Action action, long delayMillis)
        {
            looper.Enqueue(new Message { Target = this, Callback = action }, delayMillis);
            return true;
        }

        public bool PostDelayed(IRunnable r, long delayMillis)
        {
            looper.Enqueue(new Message { Target = this, Runnable = r }, delayMillis);
            return true;
        }

        public bool SendMessage(Message msg) => SendMessageDelayed(msg, 0);

        public bool SendMessageDelayed(Message msg, long delayMillis)
        {
            msg.Target = this;
            looper.Enqueue(msg, delayMillis);
            return true;
        }

        /// <summary>
        /// Posted work stays here; on Android, RemoveMessages(0) also removes posted callbacks,
        /// whose What is 0.
        /// </summary>
        public void RemoveMessages(int what) => looper.Remove(m => m.Target == this && m.Callback == null && m.Runnable == null && m.What == what);
        public void RemoveCallbacks(IRunnable r) => looper.Remove(m => m.Target == this && m.Runnable == r);
    }

    /// <summary>A thread with its own looper; nothing here runs that looper's work.</summary>
    public class HandlerThread : Java.Lang.Thread
    {
        public HandlerThread(string name) { }
        public Looper Looper { get; } = new Looper();
        public void Start() { }
        /// <summary>
        /// Drops all queued work; Android's QuitSafely still runs messages already due.
        /// </summary>
        public bool QuitSafely() { Looper.Clear(); return true; }
    }

    public static class SystemClock
    {
        public static long ElapsedRealtime() => System.Environment.TickCount64;
    }
}
