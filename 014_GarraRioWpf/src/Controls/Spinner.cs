/*
 * Declares an empty control type with nothing beyond a parameterless constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace GarraRio.Wpf.Controls
{
    internal sealed class Spinner : Control
    {
        public Spinner()
        {
        }
    }
}
