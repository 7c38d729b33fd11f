using Avalonia;
using Avalonia.Controls;

namespace Gml.Launcher.Views.Components;

/// <summary>The gold rule under the user's name on the profile card.</summary>
public class ProfileInfoComponent : Border
{
    public ProfileInfoComponent()
    {
        Height = 1;
        Margin = new Thickness(0, 8);
        Bind(BackgroundProperty, this.GetResourceObservable("AccentGoldBorder"));
    }
}
