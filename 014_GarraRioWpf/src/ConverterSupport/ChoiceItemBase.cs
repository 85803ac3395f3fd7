/*
 * Provides ChoiceItemBase, a MultiStateRowItemBase subclass that adds no members.
 */
using GarraRio.Wpf.Controls.MultiState;

namespace ConverterSupport {
    internal class ChoiceItemBase : MultiStateRowItemBase {
        public ChoiceItemBase() {
        }
    }
}
