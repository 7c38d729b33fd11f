using Avalonia.ReactiveUI;
using Gml.Launcher.ViewModels.Pages;

namespace Gml.Launcher.Views.Pages;

public partial class ModsPageView : ReactiveUserControl<ModsPageViewModel>
{
    public ModsPageView()
    {
        InitializeComponent();
    }
}
