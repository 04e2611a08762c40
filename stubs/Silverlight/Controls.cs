// Stand-in for Silverlight's controls, panels, shapes, brushes and geometry that src/ and its .xaml
// use: plain objects, nothing is laid out or drawn.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    [ContentProperty("Content")]
    public class UserControl : FrameworkElement
    {
        public FrameworkElement Content { get; set; }
        internal override IEnumerable<FrameworkElement> VisualChildren => new[] { Content };
    }

    [ContentProperty("Children")]
    public abstract class Panel : FrameworkElement
    {
        protected Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; }
        internal override IEnumerable<FrameworkElement> VisualChildren => Children;
    }

    /// <summary>A panel's children; one added to a shown panel joins the shown tree.</summary>
    public class UIElementCollection : Collection<FrameworkElement>
    {
        private readonly Panel owner;
        internal UIElementCollection(Panel owner) { this.owner = owner; }

        protected override void InsertItem(int index, FrameworkElement item)
        {
            base.InsertItem(index, item);
            if (owner.Shown) item.Show();
        }
    }

    public class Grid : Panel
    {
        public Brush Background { get; set; }
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    /// <summary>
    /// Canvas only holds the ZIndex attached property in this stub, unlike Silverlight, where
    /// Canvas is a Panel that can be placed in the tree.
    /// </summary>
    public static class Canvas
    {
        public static void SetZIndex(FrameworkElement element, int value) => element.ZIndex = value;
        public static int GetZIndex(FrameworkElement element) => element.ZIndex;
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
        public TextWrapping TextWrapping { get; set; }
    }

    public enum Orientation { Vertical, Horizontal }
}

namespace System.Windows.Shapes
{
    public abstract class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
    }

    public class Path : Shape { }
    public class Ellipse : Shape { }
    public class Rectangle : Shape { }
}

namespace System.Windows.Media
{
    /// <summary>A brush given by a colour's name in the .xaml.</summary>
    public class Brush
    {
        /// <summary>
        /// Brush is concrete here and keeps just a colour name, whereas Silverlight's Brush is
        /// abstract and a .xaml colour becomes a SolidColorBrush.
        /// </summary>
        internal Brush(string colorName) { ColorName = colorName; }
        internal string ColorName { get; }
    }

    public abstract class Geometry { }

    public class RectangleGeometry : Geometry
    {
        public Rect Rect { get; set; }
    }
}
