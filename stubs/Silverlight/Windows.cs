// Stand-in for Silverlight's System.Windows types that src/ and its .xaml use: plain objects with plain
// properties, no dependency properties, no layout and no drawing. Silverlight's UIElement and
// FrameworkElement are one class here.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    public class Application
    {
        public event EventHandler<StartupEventArgs> Startup;
        public event EventHandler Exit;
        public FrameworkElement RootVisual { get; set; }

        /// <summary>Reads the .xaml embedded under resourceLocator's "component/" path into component.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string uri = resourceLocator.OriginalString;
            string name = uri.Substring(uri.IndexOf("component/") + "component/".Length);
            using (var stream = component.GetType().Assembly.GetManifestResourceStream(name))
            {
                Xaml.Load(component, stream);
            }
        }

        internal void OnStartup() => Startup?.Invoke(this, new StartupEventArgs());
        internal void OnExit() => Exit?.Invoke(this, EventArgs.Empty);
    }

    public class StartupEventArgs : EventArgs { }
    public class RoutedEventArgs : EventArgs { }
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class SizeChangedEventArgs : RoutedEventArgs
    {
        internal SizeChangedEventArgs(Size newSize) { NewSize = newSize; }
        public Size NewSize { get; }
    }

    public class FrameworkElement
    {
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();
        internal readonly List<VisualStateGroup> VisualStateGroups = new List<VisualStateGroup>();
        internal int ZIndex;
        internal bool Shown;

        public Visibility Visibility { get; set; }
        public Geometry Clip { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }

        public event RoutedEventHandler Loaded;
        public event EventHandler<SizeChangedEventArgs> SizeChanged;
        public event MouseEventHandler MouseEnter;
        public event MouseEventHandler MouseLeave;
        public event MouseButtonEventHandler MouseLeftButtonDown;

        /// <summary>Finds an x:Name of the .xaml loaded into this element.</summary>
        public object FindName(string name) => Names.TryGetValue(name, out object found) ? found : null;

        internal virtual IEnumerable<FrameworkElement> VisualChildren => Enumerable.Empty<FrameworkElement>();

        /// <summary>Joins the shown tree: Loaded once, for this element and then all it holds.</summary>
        internal void Show()
        {
            // Shown is never cleared, so an element removed and added again gets no second Loaded
            // here, unlike Silverlight, which raises Loaded each time an element enters the live
            // tree.
            if (Shown) return;
            Shown = true;
            Loaded?.Invoke(this, new RoutedEventArgs());
            foreach (FrameworkElement child in VisualChildren.ToList())
            {
                child.Show();
            }
        }

        internal void OnSizeChanged(Size size) => SizeChanged?.Invoke(this, new SizeChangedEventArgs(size));
        internal void OnMouseEnter() => MouseEnter?.Invoke(this, new MouseEventArgs());
        internal void OnMouseLeave() => MouseLeave?.Invoke(this, new MouseEventArgs());
        internal void OnMouseLeftButtonDown() => MouseLeftButtonDown?.Invoke(this, new MouseButtonEventArgs());
    }

    [Markup.ContentProperty("States")]
    public class VisualStateGroup
    {
        public List<VisualState> States { get; } = new List<VisualState>();
        public VisualState CurrentState { get; internal set; }
    }

    [Markup.ContentProperty("Storyboard")]
    public class VisualState
    {
        public string Name { get; set; }
        public Media.Animation.Storyboard Storyboard { get; set; }
    }

    public static class VisualStateManager
    {
        public static List<VisualStateGroup> GetVisualStateGroups(FrameworkElement obj) => obj.VisualStateGroups;

        /// <summary>
        /// Makes the named state current in the group on the control's Content that holds it and
        /// begins its storyboard; false when no group holds it.
        /// </summary>
        public static bool GoToState(UserControl control, string stateName, bool useTransitions)
        {
            foreach (VisualStateGroup group in control.Content.VisualStateGroups)
            {
                VisualState state = group.States.Find(s => s.Name == stateName);
                if (state != null)
                {
                    group.CurrentState = state;
                    // useTransitions is ignored and the storyboard jumps straight to its key
                    // frames' values; Silverlight plays it over time and stops the group's
                    // previous storyboard so its values fall back, which never happens here.
                    state.Storyboard?.Begin(control);
                    return true;
                }
            }
            return false;
        }
    }

    public record struct Size(double Width, double Height);
    public record struct Rect(double X, double Y, double Width, double Height);
    /// <summary>
    /// Thickness holds no sides in this stub, unlike Silverlight's Thickness with Left, Top, Right
    /// and Bottom.
    /// </summary>
    public struct Thickness { }
    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextWrapping { Wrap, NoWrap }
}

namespace System.Windows.Input
{
    public class MouseEventArgs : RoutedEventArgs { }
    public class MouseButtonEventArgs : MouseEventArgs { }
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}

namespace System.Windows.Markup
{
    /// <summary>Names the property that a .xaml element's child elements go to.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}
