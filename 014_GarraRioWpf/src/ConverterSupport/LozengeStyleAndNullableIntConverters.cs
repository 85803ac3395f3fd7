/*
 * Value converters for WPF bindings. The first two map a ValueLozengeStyle value to a Visibility
 * in opposite ways: one shows content for any non-null style other than Extended, and the other
 * shows it only for Extended. The third unwraps a nullable int and falls back to 1. All three are
 * one-way and throw NotSupportedException if a binding writes back.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Velbebex.Measurements.Helpers;

namespace ConverterSupport
{
  internal sealed class LozengeStyleToVisibilityConverter : IValueConverter
  {
    public object Convert(
      object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      // A null value collapses the element, so it stays hidden until a style is bound.
      if ( value == null )
      {
        return Visibility.Collapsed;
      }

      // Equals is called on the boxed Extended constant, so any non-null value that is not
      // Extended, including one of another type, counts as visible.
      if ( !ValueLozengeStyle.Extended.Equals( value ) )
      {
        return Visibility.Visible;
      }

      return Visibility.Collapsed;
    }

    public object ConvertBack(
      object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      throw new NotSupportedException();
    }
  }

  internal sealed class LozengeStyleMatchVisibilityConverter : IValueConverter
  {
    public object Convert(
      object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      if ( value == null )
      {
        return Visibility.Collapsed;
      }

      if ( ValueLozengeStyle.Extended.Equals( value ) )
      {
        return Visibility.Visible;
      }

      return Visibility.Collapsed;
    }

    public object ConvertBack(
      object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      throw new NotSupportedException();
    }
  }

  internal sealed class NullableIntToIntConverter : IValueConverter
  {
    public object Convert(
      object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      // The as cast gives null for a null or non-int value, and that falls back to 1; for example
      // 5 gives 5 and null gives 1.
      var number = value as int?;

      return number.HasValue ? number.GetValueOrDefault() : 1;
    }

    public object ConvertBack(
      object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      throw new NotSupportedException();
    }
  }
}
