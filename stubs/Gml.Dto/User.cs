// Stand-in for the Gml.Dto package: the signed-in user as the backend hands it over.
namespace Gml.Dto.User
{
    public class UserReadDto
    {
        public string Name { get; set; } = string.Empty;
        public string AccessToken { get; set; } = string.Empty;
        public string? SkinUrl { get; set; }
        public string? FullSkinUrl { get; set; }
    }
}
