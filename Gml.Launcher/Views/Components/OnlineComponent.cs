using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Layout;

namespace Gml.Launcher.Views.Components;

/// <summary>The number of players online, after a green dot.</summary>
public class OnlineComponent : StackPanel
{
    public static readonly StyledProperty<int> OnlineProperty = AvaloniaProperty.Register<OnlineComponent, int>(nameof(Online));

    public OnlineComponent()
    {
        Orientation = Orientation.Horizontal;
        Spacing = 6;
        var dot = new Ellipse { Width = 6, Height = 6, VerticalAlignment = VerticalAlignment.Center };
        dot.Bind(Shape.FillProperty, this.GetResourceObservable("OnlineColor"));
        var count = new TextBlock { FontWeight = Avalonia.Media.FontWeight.Bold };
        count.Bind(TextBlock.ForegroundProperty, this.GetResourceObservable("OnlineColor"));
        count.Bind(TextBlock.TextProperty, new Binding(nameof(Online)) { Source = this });
        Children.Add(dot);
        Children.Add(count);
    }

    public int Online { get => GetValue(OnlineProperty); set => SetValue(OnlineProperty, value); }
}
