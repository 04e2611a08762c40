// Stand-in for Silverlight's storyboards and DispatcherTimer, as src/ and its .xaml use them: a
// storyboard sets its targets' properties to its key frames' values when it begins, and started
// timers tick when the host fires them, in the order they fall due.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Markup;

namespace System.Windows.Media.Animation
{
    [ContentProperty("Children")]
    public class Storyboard
    {
        public List<ObjectAnimationUsingKeyFrames> Children { get; } = new List<ObjectAnimationUsingKeyFrames>();

        public static void SetTargetName(ObjectAnimationUsingKeyFrames element, string name) => element.TargetName = name;
        public static void SetTargetProperty(ObjectAnimationUsingKeyFrames element, string path) => element.TargetProperty = path;

        /// <summary>Sets each animation's target, found by name in scope, to its key frames' values.</summary>
        internal void Begin(FrameworkElement scope)
        {
            foreach (ObjectAnimationUsingKeyFrames animation in Children)
            {
                object target = scope.FindName(animation.TargetName);
                var property = target.GetType().GetProperty(animation.TargetProperty);
                foreach (DiscreteObjectKeyFrame frame in animation.KeyFrames.OrderBy(f => f.KeyTime))
                {
                    property.SetValue(target, frame.Value);
                }
            }
        }
    }

    [ContentProperty("KeyFrames")]
    public class ObjectAnimationUsingKeyFrames
    {
        internal string TargetName;
        internal string TargetProperty;
        public List<DiscreteObjectKeyFrame> KeyFrames { get; } = new List<DiscreteObjectKeyFrame>();
    }

    public class DiscreteObjectKeyFrame
    {
        public TimeSpan KeyTime { get; set; }
        public object Value { get; set; }
    }
}

namespace System.Windows.Threading
{
    public class DispatcherTimer
    {
        internal static readonly List<DispatcherTimer> Started = new List<DispatcherTimer>();
        private DateTime due;

        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        public void Start()
        {
            due = DateTime.UtcNow + Interval;
            if (!Started.Contains(this)) Started.Add(this);
        }

        public void Stop() => Started.Remove(this);

        /// <summary>Ticks the started timer that falls due first, after its due time if wait; false if none is started.</summary>
        internal static bool FireNext(bool wait)
        {
            DispatcherTimer next = Started.OrderBy(t => t.due).FirstOrDefault();
            if (next == null) return false;
            TimeSpan left = next.due - DateTime.UtcNow;
            if (wait && left > TimeSpan.Zero) Thread.Sleep(left);
            next.due += next.Interval;
            next.Tick?.Invoke(next, EventArgs.Empty);
            return true;
        }
    }
}
