/*
 * True for a sequence with at least one item; false for an empty one, null, or anything not
 * enumerable.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;

namespace Gml.Launcher.Core.Converters;

public class HasElementsConverter : ConverterBase
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => (value as IEnumerable)?.Cast<object>().Any() == true;
}
