/*
 * Base for the XAML converters. As a markup extension it returns itself, so a converter can be
 * written inline in a binding without a resource. It supports only one-way binding, and
 * ConvertBack throws NotSupportedException.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;

namespace Gml.Launcher.Core.Converters;

/// <summary>A one-way converter that the XAML uses as a markup extension.</summary>
public abstract class ConverterBase : MarkupExtension, IValueConverter
{
    public override object ProvideValue(IServiceProvider serviceProvider) => this;

    public abstract object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture);

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
