/*
 * Resolves a key to text through Resources.ResourceManager using Resources.Culture. It throws
 * rather than return null when no Avalonia application is running or when the key has no resource.
 */
using System;
using System.Resources;
using Avalonia;
using Gml.Launcher.Assets.Resources;

namespace Gml.Launcher.Core.Services;

public class ResourceLocalizationService : ILocalizationService
{
    public string GetString(string key)
    {
        if (Application.Current == null)
        {
            throw new ArgumentException($"Key '{key}' not found in resources");
        }

        return TryGetLocalizedString(key) ?? throw new Exception($"Resource \"{key}\" not found");
    }
    
    private static string? TryGetLocalizedString(string key)
    {
        return Resources.ResourceManager.GetString(
            name: key,
            culture: Resources.Culture);
    }
}
