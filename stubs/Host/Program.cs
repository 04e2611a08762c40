// Stand-in for the Silverlight browser plug-in: starts Wumpus.App and shows its RootVisual at the
// size given (width and height, default 640 by 480), prints the shown tree as text, turns each input
// line into mouse events on the element under the pointer ("5" clicks the button showing 5, "?5"
// hovers over it), fires the timers when they fall due and raises Exit at the end of input.
// It holds no game logic.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Silverlight;

var app = new Wumpus.App();
Plugin.Start(app);
FrameworkElement root = app.RootVisual;
Plugin.Resize(root, args.Length > 0 ? double.Parse(args[0]) : 640, args.Length > 1 ? double.Parse(args[1]) : 480);
Show(root, "");
string line;
while ((line = Console.ReadLine()) != null)
{
    string input = line.Trim();
    bool hover = input.StartsWith("?");
    string label = input.TrimStart('?').Trim();
    UserControl button = int.TryParse(label, out _) ? Showing(root, label) : null;
    if (button == null)
    {
        Console.WriteLine($"No button shows \"{label}\".");
        continue;
    }
    // Under the pointer is the button's topmost element: the last one its root panel holds.
    FrameworkElement under = ((Panel)button.Content).Children.Last();
    if (hover)
    {
        Plugin.MouseEnter(under);
        Show(root, "");
        Plugin.MouseLeave(under);
        continue;
    }
    Plugin.MouseLeftButtonDown(under);
    while (Plugin.FireNextTimer(true))
    {
        Show(root, "");
    }
}
Plugin.Exit(app);

static IEnumerable<FrameworkElement> Children(FrameworkElement element) =>
    element is Panel panel ? panel.Children : element is UserControl control ? new[] { control.Content } : Enumerable.Empty<FrameworkElement>();

// Prints the visible TextBlocks and each control's current visual states, in tree order.
static void Show(FrameworkElement element, string indent)
{
    if (element.Visibility == Visibility.Collapsed) return;
    if (element is TextBlock text && !string.IsNullOrEmpty(text.Text))
    {
        Console.WriteLine(indent + text.Text.Replace("\r\n", "\n" + indent));
    }
    if (element is UserControl control)
    {
        var states = VisualStateManager.GetVisualStateGroups(control.Content).Select(g => g.CurrentState?.Name).Where(n => n != null);
        Console.WriteLine($"{indent}{control.GetType().Name}: {string.Join(" ", states)}");
        indent += "  ";
    }
    foreach (FrameworkElement child in Children(element))
    {
        Show(child, indent);
    }
}

// The topmost visible control whose own content shows label.
static UserControl Showing(FrameworkElement element, string label)
{
    if (element.Visibility == Visibility.Collapsed) return null;
    UserControl found = null;
    foreach (FrameworkElement child in Children(element))
    {
        found = Showing(child, label) ?? found;
    }
    if (found == null && element is UserControl control && Children(control.Content).OfType<TextBlock>().Any(t => t.Text == label))
    {
        found = control;
    }
    return found;
}
