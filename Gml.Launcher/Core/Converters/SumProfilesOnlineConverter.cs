/*
 * Totals the online count across every server of every profile; a value that is not a profile
 * sequence gives 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Gml.Dto.Profile;

namespace Gml.Launcher.Core.Converters;

public class SumProfilesOnlineConverter : ConverterBase
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => (value as IEnumerable<ProfileReadDto>)?.Sum(profile => profile.Servers.Sum(server => server.Online)) ?? 0;
}
