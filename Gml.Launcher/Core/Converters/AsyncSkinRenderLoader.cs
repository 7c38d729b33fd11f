using Avalonia;
using Avalonia.Controls;
using Avalonia.Media.Imaging;

namespace Gml.Launcher.Core.Converters;

/// <summary>Shows the face cut out of the skin texture at an address.</summary>
public class AsyncSkinRenderLoader : AvaloniaObject
{
    public static readonly AttachedProperty<string?> HeadSourceProperty =
        AvaloniaProperty.RegisterAttached<AsyncSkinRenderLoader, Image, string?>("HeadSource");

    static AsyncSkinRenderLoader()
    {
        // The face is the 8x8 square at (8, 8) of a 64-pixel-wide texture; wider textures scale it.
        HeadSourceProperty.Changed.AddClassHandler<Image>((image, e) => AsyncStreamToImageLoader.Load(
            image, e.GetNewValue<string?>(), bitmap =>
            {
                var scale = bitmap.PixelSize.Width / 64;
                return new CroppedBitmap(bitmap, new PixelRect(8 * scale, 8 * scale, 8 * scale, 8 * scale));
            }));
    }

    public static string? GetHeadSource(Image image) => image.GetValue(HeadSourceProperty);

    public static void SetHeadSource(Image image, string? value) => image.SetValue(HeadSourceProperty, value);
}
