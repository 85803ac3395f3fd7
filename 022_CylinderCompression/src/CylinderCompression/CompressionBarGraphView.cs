/*
 * Sets up a bar graph for compression results: values shown as whole percentages, axis labels
 * hidden, the plugin title as heading, and Y-axis text right-aligned.
 */
using System.Drawing;
using MelnoZa.Common;
using SimpleControls;
using BrivaVik.Units;

namespace CylinderCompression
{
    public class CompressionBarGraphView : BarGraphView
    {
        public CompressionBarGraphView()
        {
            ValuesVisible = true;
            AccelUnit = new FormattedUnitBase(StaticUnits.Percentage, "0");

            LabelY.Visible = false;
            LabelX.Visible = false;
            Title.Text = Properties.Resources.PluginTitle;

            AccelAxisY.TextAlign = ContentAlignment.MiddleRight;
        }
    }
}
