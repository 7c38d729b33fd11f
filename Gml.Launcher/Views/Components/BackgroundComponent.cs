using Avalonia.Controls;
using Avalonia.Media;

namespace Gml.Launcher.Views.Components;

/// <summary>A profile's background art, filling its place.</summary>
public class BackgroundComponent : Image
{
    public BackgroundComponent()
    {
        Stretch = Stretch.UniformToFill;
    }
}
