/*
 * Gives a profile's name, or null when the value is not a ProfileReadDto.
 */
using System;
using System.Globalization;
using Gml.Dto.Profile;

namespace Gml.Launcher.Core.Converters;

public class ProfileTitleConverter : ConverterBase
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => (value as ProfileReadDto)?.Name;
}
