// Stand-in for the Gml.Client package: what its calls hand back.
using Gml.Dto.User;

namespace Gml.Client;

/// <summary>A signed-in user, or the backend's errors, or the request for a two-factor code.</summary>
public class AuthResult
{
    public UserReadDto? User { get; set; }
    public List<string> Errors { get; set; } = [];
    public bool TwoFactorRequired { get; set; }
}

/// <summary>Where a download stands: the current file, files and bytes done of all, and the speed.</summary>
public record DownloadProgress(string CurrentFile, long FileBytes, long FileSize, int FilesDone, int FilesTotal,
                               long BytesDone, long BytesTotal, double BytesPerSecond, bool Retrying);
