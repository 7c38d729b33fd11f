// Stand-in for the Gml.Client package: only the calls that the launcher makes.
using System.Diagnostics;
using Gml.Dto.News;
using Gml.Dto.Profile;
using Gml.Dto.User;

namespace Gml.Client.Interfaces;

public interface IGmlClientManager
{
    Uri HostUri { get; }

    Task<AuthResult> AuthorizeAsync(string login, string password, string? twoFactorCode = null);

    Task<AuthResult> RegisterAsync(string login, string email, string password);

    Task<List<ProfileReadDto>> GetProfilesAsync(UserReadDto user);

    Task<List<NewsReadDto>> GetNewsAsync();

    Task<int> GetApiVersionAsync();

    /// <summary>Downloads the files that are missing or differ in size or hash.</summary>
    Task DownloadProfileAsync(ProfileReadDto profile, IProgress<DownloadProgress> progress,
                              CancellationToken cancellationToken);

    void RemoveProfile(ProfileReadDto profile);

    long GetProfileSize(ProfileReadDto profile);

    Task<List<ProfileFileReadDto>> GetOptionalModsAsync(ProfileReadDto profile);

    bool IsModEnabled(ProfileReadDto profile, ProfileFileReadDto mod);

    Task SetModEnabledAsync(ProfileReadDto profile, ProfileFileReadDto mod, bool enabled);

    Process StartGame(ProfileReadDto profile, UserReadDto user);
}
