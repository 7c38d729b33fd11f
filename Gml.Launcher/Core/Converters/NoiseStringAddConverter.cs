using System;
using System.Globalization;

namespace Gml.Launcher.Core.Converters;

/// <summary>Adds a fresh query value to an address, so that an image is fetched anew and not from a cache.</summary>
public class NoiseStringAddConverter : ConverterBase
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is string url ? $"{url}{(url.Contains('?') ? '&' : '?')}noise={Guid.NewGuid():N}" : null;
}
