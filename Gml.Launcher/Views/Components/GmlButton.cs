using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;

namespace Gml.Launcher.Views.Components;

/// <summary>A button with a text and, when IconPath is set, an icon before it.</summary>
public class GmlButton : Button
{
    public static readonly StyledProperty<string?> TextProperty = AvaloniaProperty.Register<GmlButton, string?>(nameof(Text));
    public static readonly StyledProperty<string?> IconPathProperty = AvaloniaProperty.Register<GmlButton, string?>(nameof(IconPath));
    public static readonly StyledProperty<double> IconSizeProperty = AvaloniaProperty.Register<GmlButton, double>(nameof(IconSize), 16);

    public GmlButton()
    {
        var icon = new Avalonia.Svg.Skia.Svg(new Uri("avares://Aldavel/"));
        icon[!Avalonia.Svg.Skia.Svg.PathProperty] = this[!IconPathProperty];
        icon[!WidthProperty] = this[!IconSizeProperty];
        icon[!HeightProperty] = this[!IconSizeProperty];
        icon.Bind(IsVisibleProperty, new Binding(nameof(IconPath)) { Source = this, Converter = ObjectConverters.IsNotNull });
        var text = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        text[!TextBlock.TextProperty] = this[!TextProperty];
        Content = new StackPanel
        {
            Orientation = Orientation.Horizontal, Spacing = 10, HorizontalAlignment = HorizontalAlignment.Center,
            Children = { icon, text },
        };
        HorizontalContentAlignment = HorizontalAlignment.Center;
        Padding = new Thickness(20, 8);
    }

    protected override Type StyleKeyOverride => typeof(Button);

    public string? Text { get => GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public string? IconPath { get => GetValue(IconPathProperty); set => SetValue(IconPathProperty, value); }
    public double IconSize { get => GetValue(IconSizeProperty); set => SetValue(IconSizeProperty, value); }
}
