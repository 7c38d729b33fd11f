/*
 * Holds one user's profile list and the selected profile; LoadAsync fetches the list through the
 * client manager and selects its first entry. HasProfiles and IsLoaded have no backing fields, so
 * the setters of Profiles and IsLoading raise their change notices by hand.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Gml.Client.Interfaces;
using Gml.Dto.Profile;
using Gml.Dto.User;
using ReactiveUI;

namespace Gml.Launcher.ViewModels.Components;

/// <summary>The signed-in user's profiles and the selected one.</summary>
public class ProfileListViewModel : ReactiveObject
{
    private IReadOnlyList<ProfileReadDto> _profiles = [];
    private ProfileReadDto? _selectedProfile;
    private bool _isLoading;

    public IReadOnlyList<ProfileReadDto> Profiles
    {
        get => _profiles;
        private set
        {
            this.RaiseAndSetIfChanged(ref _profiles, value);
            this.RaisePropertyChanged(nameof(HasProfiles));
        }
    }

    public ProfileReadDto? SelectedProfile { get => _selectedProfile; set => this.RaiseAndSetIfChanged(ref _selectedProfile, value); }

    public bool HasProfiles => Profiles.Count > 0;

    public bool IsLoading
    {
        get => _isLoading;
        private set
        {
            this.RaiseAndSetIfChanged(ref _isLoading, value);
            this.RaisePropertyChanged(nameof(IsLoaded));
        }
    }

    public bool IsLoaded => !IsLoading;

    public async Task LoadAsync(IGmlClientManager manager, UserReadDto user)
    {
        // IsLoading returns to false in finally even when the fetch throws; the exception still
        // reaches the caller.
        IsLoading = true;
        try
        {
            Profiles = await manager.GetProfilesAsync(user);
            // An empty list leaves no selection.
            SelectedProfile = Profiles.Count > 0 ? Profiles[0] : null;
        }
        finally
        {
            IsLoading = false;
        }
    }
}
