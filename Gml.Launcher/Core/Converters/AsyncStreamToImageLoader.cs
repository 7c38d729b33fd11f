/*
 * Adds an attached Source property to Image: setting it to an address downloads the bytes over one
 * shared HttpClient, decodes them into a Bitmap and shows the result. Load takes a shaping
 * function, so the same download path serves the plain image here and the cropped face in the skin
 * head loader.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;

namespace Gml.Launcher.Core.Converters;

/// <summary>Loads the image at an address into an Image.</summary>
public class AsyncStreamToImageLoader : AvaloniaObject
{
    /// <summary>
    /// One client serves all images; hitting the 20-second timeout raises TaskCanceledException,
    /// which Load swallows.
    /// </summary>
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(20) };

    public static readonly AttachedProperty<string?> SourceProperty =
        AvaloniaProperty.RegisterAttached<AsyncStreamToImageLoader, Image, string?>("Source");

    static AsyncStreamToImageLoader()
    {
        SourceProperty.Changed.AddClassHandler<Image>((image, e) => Load(image, e.GetNewValue<string?>(), bitmap => bitmap));
    }

    public static string? GetSource(Image image) => image.GetValue(SourceProperty);

    public static void SetSource(Image image, string? value) => image.SetValue(SourceProperty, value);

    /// <summary>Shows nothing while it loads or when the image can't be had.</summary>
    internal static async void Load(Image image, string? url, Func<Bitmap, IImage> shape)
    {
        // Cleared first, so the previous picture is not left on screen while the new address loads
        // or after it fails.
        image.Source = null;
        if (string.IsNullOrEmpty(url))
            return;
        try
        {
            // The whole body is read into memory before it is decoded.
            await using var stream = new MemoryStream(await Http.GetByteArrayAsync(url));
            image.Source = shape(new Bitmap(stream));
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or ArgumentException)
        {
        }
    }
}
