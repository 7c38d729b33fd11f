using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;

namespace Gml.Launcher.Views.Components;

/// <summary>Where an installation stands: headline, files, the whole and the current file's bars, speed and cancel.</summary>
public class ProgressBar : StackPanel
{
    public static readonly StyledProperty<string?> HeadlineProperty = AvaloniaProperty.Register<ProgressBar, string?>(nameof(Headline));
    public static readonly StyledProperty<string?> DescriptionProperty = AvaloniaProperty.Register<ProgressBar, string?>(nameof(Description));
    public static readonly StyledProperty<double?> PercentageProperty = AvaloniaProperty.Register<ProgressBar, double?>(nameof(Percentage));
    public static readonly StyledProperty<double?> BarValueProperty = AvaloniaProperty.Register<ProgressBar, double?>(nameof(BarValue));
    public static readonly StyledProperty<string?> CurrentFileProperty = AvaloniaProperty.Register<ProgressBar, string?>(nameof(CurrentFile));
    public static readonly StyledProperty<string?> CurrentFileProgressProperty = AvaloniaProperty.Register<ProgressBar, string?>(nameof(CurrentFileProgress));
    public static readonly StyledProperty<double> CurrentFileBarValueProperty = AvaloniaProperty.Register<ProgressBar, double>(nameof(CurrentFileBarValue));
    public static readonly StyledProperty<string?> RetryNoticeProperty = AvaloniaProperty.Register<ProgressBar, string?>(nameof(RetryNotice));
    public static readonly StyledProperty<bool> IsIndeterminateProperty = AvaloniaProperty.Register<ProgressBar, bool>(nameof(IsIndeterminate));
    public static readonly StyledProperty<ICommand?> CancelCommandProperty = AvaloniaProperty.Register<ProgressBar, ICommand?>(nameof(CancelCommand));
    public static readonly StyledProperty<bool> IsCancelVisibleProperty = AvaloniaProperty.Register<ProgressBar, bool>(nameof(IsCancelVisible));
    public static readonly StyledProperty<string?> SpeedProperty = AvaloniaProperty.Register<ProgressBar, string?>(nameof(Speed));

    public ProgressBar()
    {
        Spacing = 6;
        Width = 520;
        HorizontalAlignment = HorizontalAlignment.Left;
        var bar = new Avalonia.Controls.ProgressBar { Height = 6, Maximum = 100 };
        bar.Bind(RangeBase.ValueProperty, new Binding(nameof(BarValue)) { Source = this, TargetNullValue = 0.0 });
        bar[!Avalonia.Controls.ProgressBar.IsIndeterminateProperty] = this[!IsIndeterminateProperty];
        var fileBar = new Avalonia.Controls.ProgressBar { Height = 2, Maximum = 100 };
        fileBar[!Avalonia.Controls.ProgressBar.ValueProperty] = this[!CurrentFileBarValueProperty];
        var retry = Text(RetryNoticeProperty, 12);
        retry.Bind(TextBlock.ForegroundProperty, this.GetResourceObservable("DangerTextColor"));
        var cancel = new Button { Content = Assets.Resources.Resources.CancelButton };
        cancel[!Button.CommandProperty] = this[!CancelCommandProperty];
        cancel[!IsVisibleProperty] = this[!IsCancelVisibleProperty];

        Children.AddRange([
            Text(HeadlineProperty, 18, FontWeight.Bold), Text(DescriptionProperty, 13), bar,
            new DockPanel { Children = { Text(CurrentFileProgressProperty, 12).Dock(Dock.Right), Text(CurrentFileProperty, 12) } },
            fileBar, Text(SpeedProperty, 12), retry, cancel,
        ]);
    }

    public string? Headline { get => GetValue(HeadlineProperty); set => SetValue(HeadlineProperty, value); }
    public string? Description { get => GetValue(DescriptionProperty); set => SetValue(DescriptionProperty, value); }
    public double? Percentage { get => GetValue(PercentageProperty); set => SetValue(PercentageProperty, value); }
    public double? BarValue { get => GetValue(BarValueProperty); set => SetValue(BarValueProperty, value); }
    public string? CurrentFile { get => GetValue(CurrentFileProperty); set => SetValue(CurrentFileProperty, value); }
    public string? CurrentFileProgress { get => GetValue(CurrentFileProgressProperty); set => SetValue(CurrentFileProgressProperty, value); }
    public double CurrentFileBarValue { get => GetValue(CurrentFileBarValueProperty); set => SetValue(CurrentFileBarValueProperty, value); }
    public string? RetryNotice { get => GetValue(RetryNoticeProperty); set => SetValue(RetryNoticeProperty, value); }
    public bool IsIndeterminate { get => GetValue(IsIndeterminateProperty); set => SetValue(IsIndeterminateProperty, value); }
    public ICommand? CancelCommand { get => GetValue(CancelCommandProperty); set => SetValue(CancelCommandProperty, value); }
    public bool IsCancelVisible { get => GetValue(IsCancelVisibleProperty); set => SetValue(IsCancelVisibleProperty, value); }
    public string? Speed { get => GetValue(SpeedProperty); set => SetValue(SpeedProperty, value); }

    private TextBlock Text(StyledProperty<string?> property, double size, FontWeight weight = FontWeight.Normal)
    {
        var text = new TextBlock { FontSize = size, FontWeight = weight, TextTrimming = TextTrimming.CharacterEllipsis };
        text[!TextBlock.TextProperty] = this[!property];
        return text;
    }
}

internal static class DockExtensions
{
    public static Control Dock(this Control control, Dock dock)
    {
        DockPanel.SetDock(control, dock);
        return control;
    }
}
