// Stand-in for the Gml.Dto package: only the members that the launcher and
// the client stand-in use.
using System.Collections.Generic;

namespace Gml.Dto.Profile
{
    public class ProfileReadDto
    {
        public string Name { get; set; } = string.Empty;
        public string? Description { get; set; }
        public string? Background { get; set; }
        public List<ProfileServerReadDto> Servers { get; set; } = new();
    }

    public class ProfileServerReadDto
    {
        public string Name { get; set; } = string.Empty;
        public int Online { get; set; }
    }

    /// <summary>A file of a profile or an optional mod: where it goes, its size, SHA-256 and address.</summary>
    public class ProfileFileReadDto
    {
        public string Path { get; set; } = string.Empty;
        public long Size { get; set; }
        public string Hash { get; set; } = string.Empty;
        public string Url { get; set; } = string.Empty;
    }
}
