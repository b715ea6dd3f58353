// Stand-in of Java.Lang (Mono.Android): the boxed values, ICharSequence, Runnable, Thread on a real
// thread, JavaSystem and the exception types.
using System.Globalization;
using System.Threading;
using Android.StandIn;

namespace Java.Lang
{
    public partial interface ICharSequence
    {
        char CharAt(int index);

        int Length();
    }

    public sealed partial class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value) { this.value = value ?? ""; }

        public char CharAt(int index) => value[index];

        public int Length() => value.Length;

        public override string ToString() => value;

        public override bool Equals(object obj) => obj is String s && s.value == value;

        public override int GetHashCode() => value.GetHashCode();
    }

    public abstract partial class Number : Object
    {
        public abstract int IntValue();

        public abstract long LongValue();

        public abstract float FloatValue();

        public abstract double DoubleValue();

        protected abstract object Boxed { get; }

        /// <summary>
        /// A Float or Double with a whole value prints as "3" here, unlike Java's "3.0", and 1e10
        /// prints as "10000000000" rather than Java's "1.0E10".
        /// </summary>
        public override string ToString() => System.Convert.ToString(Boxed, CultureInfo.InvariantCulture);

        public override bool Equals(object obj) => obj != null && obj.GetType() == GetType() && Equals(((Number)obj).Boxed, Boxed);

        public override int GetHashCode() => Boxed.GetHashCode();
    }

    public sealed partial class Integer : Number
    {
        readonly int value;

        public Integer(int value) { this.value = value; }

        public override int IntValue() => value;
        public override long LongValue() => value;
        public override float FloatValue() => value;
        public override double DoubleValue() => value;
        protected override object Boxed => value;

        /// <summary>Unsigned lower-case hex as in Java: -16777216 gives "ff000000".</summary>
        public static string ToHexString(int value) => ((uint)value).ToString("x");
    }

    public sealed partial class Long : Number
    {
        readonly long value;

        public Long(long value) { this.value = value; }

        public override int IntValue() => (int)value;
        public override long LongValue() => value;
        public override float FloatValue() => value;
        public override double DoubleValue() => value;
        protected override object Boxed => value;
    }

    public sealed partial class Float : Number
    {
        readonly float value;

        public Float(float value) { this.value = value; }

        public override int IntValue() => (int)value;
        public override long LongValue() => (long)value;
        public override float FloatValue() => value;
        public override double DoubleValue() => value;
        protected override object Boxed => value;
    }

    public sealed partial class Double : Number
    {
        readonly double value;

        public Double(double value) { this.value = value; }

        public override int IntValue() => (int)value;
        public override long LongValue() => (long)value;
        public override float FloatValue() => (float)value;
        public override double DoubleValue() => value;
        protected override object Boxed => value;
    }

    public sealed partial class Boolean : Object
    {
        readonly bool value;

        public Boolean(bool value) { this.value = value; }

        public bool BooleanValue() => value;

        public override string ToString() => value ? "true" : "false";

        public override bool Equals(object obj) => obj is Boolean b && b.value == value;

        public override int GetHashCode() => value.GetHashCode();
    }

    public partial interface IRunnable
    {
        void Run();
    }

    public partial class Runnable : Object, IRunnable
    {
        readonly System.Action action;

        public Runnable(System.Action action) { this.action = action; }

        public virtual void Run() => action?.Invoke();
    }

    /// <summary>A Java thread on a real (background) thread; an exception that escapes Run is printed.</summary>
    public partial class Thread : Object, IRunnable
    {
        static readonly ThreadLocal<Thread> current = new ThreadLocal<Thread>();
        readonly IRunnable target;
        readonly System.Action action;
        System.Threading.Thread thread;

        public Thread() { }

        public Thread(System.Action action) { this.action = action; }

        public Thread(IRunnable runnable) { target = runnable; }

        public Thread(IRunnable runnable, string threadName) : this(runnable) { Name = threadName; }

        public Thread(string threadName) { Name = threadName; }

        /// <summary>
        /// Null unless set, whereas Java gives an unnamed thread a name such as "Thread-0".
        /// </summary>
        public string Name { get; set; }

        public bool IsAlive => thread?.IsAlive ?? false;

        public virtual void Run()
        {
            if (target != null)
            {
                target.Run();
            }
            else
            {
                action?.Invoke();
            }
        }

        public virtual void Start()
        {
            if (thread != null)
            {
                // On a second start Java throws IllegalThreadStateException, a subclass of
                // IllegalArgumentException, not IllegalStateException.
                throw new IllegalStateException("Thread already started");
            }
            // A background thread does not keep the process alive, unlike a Java thread started
            // from a non-daemon thread.
            thread = new System.Threading.Thread(() =>
            {
                current.Value = this;
                try
                {
                    Run();
                }
                catch (System.Exception e)
                {
                    DeviceHost.Output($"E/AndroidRuntime: FATAL EXCEPTION: {Name ?? "Thread"}");
                    DeviceHost.ReportException(e);
                }
            })
            { IsBackground = true, Name = Name };
            thread.Start();
        }

        public void Interrupt()
        {
            thread?.Interrupt();
        }

        public static Thread CurrentThread() => current.Value ??= new Thread { Name = System.Threading.Thread.CurrentThread.Name };

        public void Join() => thread?.Join();

        /// <summary>
        /// A timeout of 0 returns at once here, where Java's join(0) waits for the thread to end;
        /// an interrupt escapes as ThreadInterruptedException, not InterruptedException.
        /// </summary>
        public void Join(long millis) => thread?.Join((int)millis);

        public static void Sleep(long millis)
        {
            try
            {
                // Java throws IllegalArgumentException for any negative millis, but here -1 sleeps
                // forever and other negatives throw ArgumentOutOfRangeException.
                System.Threading.Thread.Sleep((int)millis);
            }
            catch (ThreadInterruptedException)
            {
                throw new InterruptedException();
            }
        }
    }

    public static partial class JavaSystem
    {
        public static long CurrentTimeMillis() => System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public partial class Throwable : System.Exception
    {
        public Throwable() { }

        public Throwable(string message) : base(message) { }

        public Throwable(string message, Throwable cause) : base(message, cause) { }
    }

    public partial class Exception : Throwable
    {
        public Exception() { }

        public Exception(string message) : base(message) { }
    }

    public partial class RuntimeException : Exception
    {
        public RuntimeException() { }

        public RuntimeException(string message) : base(message) { }
    }

    public partial class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }

        public IllegalStateException(string message) : base(message) { }
    }

    public partial class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }

        public IllegalArgumentException(string message) : base(message) { }
    }

    public partial class InterruptedException : Exception
    {
        public InterruptedException() { }

        public InterruptedException(string message) : base(message) { }
    }
}
