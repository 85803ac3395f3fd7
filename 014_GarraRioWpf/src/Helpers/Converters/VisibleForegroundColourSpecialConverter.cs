using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// <see cref="IMultiValueConverter"/> that converts a given foreground colour to be visible on top of the background colour.
/// </summary>
/// <remarks>
/// <para>
/// Same as the <see cref="VisibleForegroundColourConverter"/> but with overrides that allow you to explicitly specify a foreground colour value that best contrasts against the background colour.
/// </para>
/// <para>
/// Values must be the following:
/// <list type="bullet">
/// <item>
/// <term><paramref name="emphasisColour" /></term>
/// <description>The foreground colour to be used as emphasis or overlaid onto the background colour. <see cref="Brush"/> type.</description>
/// </item>
/// <item>
/// <term><paramref name="overrideValues" /></term>
/// <description>The colour values to compare against, in pairs. See below. <see cref="Brush"/> types.</description>
/// </item>
/// </list>
/// </para>
/// <code>
/// <![CDATA[
///       <Application.Resources>
///               <system:Boolean x:Key="pv0">True</system:Boolean>
///               <SolidColorBrush x:Key="CombineResult" Color="#A0000000" />
///               <SolidColorBrush x:Key="bgResult" Color="#d2d2d2" />
///       </Application.Resources>
///       <Border Grid.Row="0" Background="{StaticResource CombineResult}">
///               <Border.Resources>
///                       <converter:VisibleForegroundColourSpecialConverter x:Key="Vfc" />
///                       <Binding x:Key="Fallback" Source="{StaticResource pv0}" />
///               </Border.Resources>
///               <Border.Foreground>
///                       <MultiBinding Converter="{StaticResource Vfc}">
///                               <Binding Source="{StaticResource CombineResult}" />
///                               <Binding Source="{StaticResource bgResult}" />
///                               <Binding Source="{StaticResource CombineResult}" />
///                               <Binding Source="{StaticResource bgResult}" />
///                               <StaticResource ResourceKey="Fallback" />
///                       </MultiBinding>
///               </Border.Foreground>
///       </Border>
/// ]]>
/// </code>
/// </remarks>
internal sealed class VisibleForegroundColourSpecialConverter : IMultiValueConverter
{
    #region Methods
    /// <summary>
    /// Values hold the background brush, then pairs of a match brush and the brush to return for
    /// it. A trailing value with no partner is ignored.
    /// </summary>
    public object Convert(object?[] values, Type targetType, object? parameter, CultureInfo culture)
    {
        if (values[0] is not SolidColorBrush o)
            return new SolidColorBrush(Colors.Black);
        var kvmappings = new Dictionary<string, SolidColorBrush>();
        // A pair is skipped unless both of its members are solid brushes.
        for (var i = 1; values.Length > i + 1; i += 2)
        {
            if (values[i] is not SolidColorBrush oName)
                continue;
            if (values[i + 1] is not SolidColorBrush oValue)
                continue;
            // Brushes are keyed by their ToString text. The first pair for a repeated match brush is kept.
            if (!kvmappings.ContainsKey(oName.ToString()))
                kvmappings.Add(oName.ToString(), oValue);
        }
        var keyName = o.ToString();
        // A matching override wins over the luminance rule.
        if (kvmappings.ContainsKey(keyName))
            return kvmappings[keyName];
        // With no override, the same 186 luminance threshold as the single-value converter
        // applies.
        if (!(o.Color.R * 0.299 + o.Color.G * 0.587 + o.Color.B * 0.114 > 186.0))
            return new SolidColorBrush(Colors.White);
        return new SolidColorBrush(Colors.Black);
    }
    public object?[] ConvertBack(object? value, Type?[] targetTypes, object? parameter, CultureInfo culture) => throw new NotImplementedException();
    #endregion
}
