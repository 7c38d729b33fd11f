using System;
using Avalonia;
using Avalonia.Controls;

namespace Gml.Launcher.Views.Components;

public class LoadingControl : Avalonia.Controls.ProgressBar
{
    public static readonly StyledProperty<double> SizeProperty = AvaloniaProperty.Register<LoadingControl, double>(nameof(Size), 24);

    public LoadingControl()
    {
        IsIndeterminate = true;
        this[!WidthProperty] = this[!SizeProperty];
        MinWidth = 0;
    }

    protected override Type StyleKeyOverride => typeof(Avalonia.Controls.ProgressBar);

    public double Size { get => GetValue(SizeProperty); set => SetValue(SizeProperty, value); }
}
