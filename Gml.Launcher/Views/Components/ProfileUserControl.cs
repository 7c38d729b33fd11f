using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Gml.Launcher.Core.Converters;

namespace Gml.Launcher.Views.Components;

/// <summary>The user's full skin and name, followed by the children that the page adds.</summary>
public class ProfileUserControl : StackPanel
{
    public static readonly StyledProperty<string?> UserNameProperty = AvaloniaProperty.Register<ProfileUserControl, string?>(nameof(UserName));
    public static readonly StyledProperty<string?> SkinUrlProperty = AvaloniaProperty.Register<ProfileUserControl, string?>(nameof(SkinUrl));

    public ProfileUserControl()
    {
        Spacing = 12;
        var skin = new Image { Height = 256, Width = 128 };
        RenderOptions.SetBitmapInterpolationMode(skin, Avalonia.Media.Imaging.BitmapInterpolationMode.None);
        skin[!AsyncStreamToImageLoader.SourceProperty] = this[!SkinUrlProperty];
        var name = new TextBlock { FontSize = 22, FontWeight = FontWeight.Bold, HorizontalAlignment = HorizontalAlignment.Center };
        name[!TextBlock.TextProperty] = this[!UserNameProperty];
        Children.Add(skin);
        Children.Add(name);
    }

    public string? UserName { get => GetValue(UserNameProperty); set => SetValue(UserNameProperty, value); }
    public string? SkinUrl { get => GetValue(SkinUrlProperty); set => SetValue(SkinUrlProperty, value); }
}
