/*
 * Closes the generic view over object, so callers need no type argument.
 */
namespace MelnoZa.Common
{
    public class BarGraphView : BarGraphView<object>
    {
        public BarGraphView()
        {
        }
    }
}
