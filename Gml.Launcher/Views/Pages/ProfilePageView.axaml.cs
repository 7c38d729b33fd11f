/*
 * Avalonia view for ProfilePageViewModel that registers an empty activation handler, then loads
 * its markup.
 */
using Avalonia.ReactiveUI;
using ReactiveUI;

namespace Gml.Launcher.Views.Pages;

public partial class ProfilePageView : ReactiveUserControl<ViewModels.Pages.ProfilePageViewModel>
{
    public ProfilePageView()
    {
        // Even an empty handler lets ReactiveUI activate the view model when this view appears.
        this.WhenActivated(disposables => {});
        InitializeComponent();
    }
}
