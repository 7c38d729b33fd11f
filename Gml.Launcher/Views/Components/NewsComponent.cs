using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media;

namespace Gml.Launcher.Views.Components;

/// <summary>One news item: its title, date and text.</summary>
public class NewsComponent : Border
{
    public static readonly StyledProperty<string?> TitleProperty = AvaloniaProperty.Register<NewsComponent, string?>(nameof(Title));
    public static readonly StyledProperty<string?> DescriptionProperty = AvaloniaProperty.Register<NewsComponent, string?>(nameof(Description));
    public static readonly StyledProperty<DateTimeOffset> DateProperty = AvaloniaProperty.Register<NewsComponent, DateTimeOffset>(nameof(Date));

    public NewsComponent()
    {
        Background = new SolidColorBrush(Color.Parse("#CC111116"));
        CornerRadius = new CornerRadius(8);
        Padding = new Thickness(20);
        var title = new TextBlock { FontSize = 18, FontWeight = FontWeight.Bold };
        title[!TextBlock.TextProperty] = this[!TitleProperty];
        var date = new TextBlock { FontSize = 12, Opacity = 0.6 };
        date.Bind(TextBlock.TextProperty, new Binding(nameof(Date)) { Source = this, StringFormat = "{0:d}" });
        var text = new TextBlock { TextWrapping = TextWrapping.Wrap };
        text[!TextBlock.TextProperty] = this[!DescriptionProperty];
        Child = new StackPanel { Spacing = 6, Children = { title, date, text } };
    }

    public string? Title { get => GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public string? Description { get => GetValue(DescriptionProperty); set => SetValue(DescriptionProperty, value); }
    public DateTimeOffset Date { get => GetValue(DateProperty); set => SetValue(DateProperty, value); }
}
