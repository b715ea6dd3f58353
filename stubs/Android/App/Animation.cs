// Stand-in of Android.Animation.Animator and ValueAnimator (Mono.Android): frames run on the
// device's UI queue (Android.StandIn.DeviceHost) in real time, with the platform's default
// accelerate-decelerate interpolation.
using System;
using Android.StandIn;

namespace Android.Animation
{
    public enum ValueAnimatorRepeatMode
    {
        Restart = 1,
        Reverse = 2,
    }

    public abstract partial class Animator : Java.Lang.Object
    {
        /// <summary>
        /// Only the end event exists here. Android's Animator also raises start, cancel and repeat
        /// events.
        /// </summary>
        public event EventHandler AnimationEnd;

        protected void RaiseAnimationEnd() => AnimationEnd?.Invoke(this, EventArgs.Empty);
    }

    public partial class ValueAnimator : Animator
    {
        const int FrameMs = 16;

        float[] values = Array.Empty<float>();
        long duration = 300;
        long startTime;
        bool running;
        float animatedValue;
        readonly Action frame;

        public ValueAnimator() { frame = Frame; }

        public static ValueAnimator OfFloat(params float[] values)
        {
            var a = new ValueAnimator();
            a.SetFloatValues(values);
            return a;
        }

        public void SetFloatValues(params float[] values) => this.values = values ?? Array.Empty<float>();

        public ValueAnimator SetDuration(long duration)
        {
            // A negative duration becomes 0 here, while Android throws IllegalArgumentException.
            this.duration = Math.Max(0, duration);
            return this;
        }

        public ValueAnimatorRepeatMode RepeatMode { get; set; } = ValueAnimatorRepeatMode.Restart;

        /// <summary>Repeats after the first run; -1 repeats for ever.</summary>
        public int RepeatCount { get; set; }

        public bool IsRunning => running;

        public Java.Lang.Object AnimatedValue => new Java.Lang.Float(animatedValue);

        public event EventHandler<AnimatorUpdateEventArgs> Update;

        public void Start()
        {
            if (values.Length == 0)
            {
                return;
            }
            DeviceHost.RemoveCallbacks(frame);
            running = true;
            startTime = DeviceHost.UptimeMillis;
            DeviceHost.Post(frame);
        }

        void Frame()
        {
            if (!running)
            {
                return;
            }
            long elapsed = DeviceHost.UptimeMillis - startTime;
            long runs = duration == 0 ? long.MaxValue : elapsed / duration;
            bool done = RepeatCount >= 0 && runs > RepeatCount;
            if (done)
            {
                runs = RepeatCount;
            }
            float t = done || duration == 0 ? 1f : (elapsed % duration) / (float)duration;
            if (RepeatMode == ValueAnimatorRepeatMode.Reverse && runs % 2 == 1)
            {
                t = 1f - t;
            }
            animatedValue = ValueAt((float)(Math.Cos((t + 1) * Math.PI) / 2 + 0.5));
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
            if (done)
            {
                running = false;
                RaiseAnimationEnd();
            }
            else
            {
                // Frames here follow a fixed 16 ms delay on the device queue, while Android times
                // them by the display's vsync.
                DeviceHost.PostDelayed(frame, FrameMs);
            }
        }

        float ValueAt(float fraction)
        {
            if (values.Length == 1)
            {
                return values[0];
            }
            float pos = fraction * (values.Length - 1);
            int i = Math.Min((int)pos, values.Length - 2);
            return values[i] + (values[i + 1] - values[i]) * (pos - i);
        }

        public partial class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation) { Animation = animation; }

            public ValueAnimator Animation { get; }
        }
    }
}
