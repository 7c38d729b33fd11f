using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Gml.Launcher.Views.Components;

public class LogoComponent : TextBlock
{
    public static readonly StyledProperty<double> SizeProperty = AvaloniaProperty.Register<LogoComponent, double>(nameof(Size), 24);

    public LogoComponent()
    {
        Text = "ALDAVEL";
        FontWeight = FontWeight.Black;
        LetterSpacing = 2;
        this[!FontSizeProperty] = this[!SizeProperty];
        Bind(ForegroundProperty, this.GetResourceObservable("AccentGold"));
    }

    public double Size { get => GetValue(SizeProperty); set => SetValue(SizeProperty, value); }
}
