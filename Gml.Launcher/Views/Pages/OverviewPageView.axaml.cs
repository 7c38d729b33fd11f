/*
 * Code-behind for a two-tab page: each tab's click handler shows its own content panel, hides the
 * other, and moves the "Active" style class to the clicked tab.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.ReactiveUI;
using Gml.Launcher.ViewModels.Pages;

namespace Gml.Launcher.Views.Pages;

public partial class OverviewPageView : ReactiveUserControl<OverviewPageViewModel>
{
    public OverviewPageView()
    {
        InitializeComponent();
    }

    private void OnPlayTabClick(object? sender, RoutedEventArgs e)
    {
        PlayContent.IsVisible = true;
        NewsContent.IsVisible = false;
        // Both tabs are set explicitly, so the outcome does not depend on which tab was active
        // before.
        PlayTab.Classes.Set("Active", true);
        NewsTab.Classes.Set("Active", false);
    }

    private void OnNewsTabClick(object? sender, RoutedEventArgs e)
    {
        PlayContent.IsVisible = false;
        NewsContent.IsVisible = true;
        PlayTab.Classes.Set("Active", false);
        NewsTab.Classes.Set("Active", true);
    }
}
