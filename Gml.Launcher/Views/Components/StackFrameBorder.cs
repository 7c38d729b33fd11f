using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Gml.Launcher.Views.Components;

/// <summary>A framed panel that stacks its children with Spacing between them.</summary>
public class StackFrameBorder : StackPanel
{
    public StackFrameBorder()
    {
        Background = new SolidColorBrush(Color.Parse("#FF111116"));
        Margin = new Thickness(24);
    }
}
