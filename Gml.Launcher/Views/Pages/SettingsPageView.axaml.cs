using Avalonia.ReactiveUI;
using Gml.Launcher.ViewModels.Pages;

namespace Gml.Launcher.Views.Pages;

public partial class SettingsPageView : ReactiveUserControl<SettingsPageViewModel>
{
    public SettingsPageView()
    {
        InitializeComponent();
    }
}
