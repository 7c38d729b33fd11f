// Stand-in for the Gml.Dto package: only the members that the launcher uses.
using System;

namespace Gml.Dto.News
{
    public class NewsReadDto
    {
        public string Title { get; set; } = string.Empty;
        public string? Description { get; set; }
        public DateTimeOffset Created { get; set; }
    }
}
