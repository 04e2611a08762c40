// Stand-in for the Silverlight plug-in's side of the runtime: the few calls with which a host
// (stubs/Host, and the tests) starts an App, raises size and mouse events and runs the timers.
using System.Windows;
using System.Windows.Threading;

namespace Silverlight
{
    public static class Plugin
    {
        /// <summary>Raises Startup, then shows RootVisual: Loaded for it and all it holds. Timers of an earlier start are dropped.</summary>
        public static void Start(Application app)
        {
            DispatcherTimer.Started.Clear();
            app.OnStartup();
            app.RootVisual.Show();
        }

        public static void Exit(Application app) => app.OnExit();
        public static void Resize(FrameworkElement element, double width, double height) => element.OnSizeChanged(new Size(width, height));
        public static void MouseEnter(FrameworkElement element) => element.OnMouseEnter();
        public static void MouseLeave(FrameworkElement element) => element.OnMouseLeave();
        public static void MouseLeftButtonDown(FrameworkElement element) => element.OnMouseLeftButtonDown();

        /// <summary>Ticks the started timer that falls due first, waiting for its due time if wait; false if none is started.</summary>
        public static bool FireNextTimer(bool wait) => DispatcherTimer.FireNext(wait);
    }
}
