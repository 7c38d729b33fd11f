using System.Reactive;
using Gml.Dto.User;
using ReactiveUI;

namespace Gml.Launcher.ViewModels.Pages;

public class ProfilePageViewModel : PageViewModelBase
{
    public ProfilePageViewModel(IScreen screen, UserReadDto user) : base(screen)
    {
        User = user;
        GoBackCommand = ReactiveCommand.CreateFromObservable(() => HostScreen.Router.NavigateBack.Execute());
    }

    public UserReadDto User { get; }

    public string? FullSkinUrl => User.FullSkinUrl;

    public ReactiveCommand<Unit, IRoutableViewModel> GoBackCommand { get; }
}
