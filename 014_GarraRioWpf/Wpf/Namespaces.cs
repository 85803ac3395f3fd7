// Namespaces that 014's files name only in `using` lines, with no type of theirs called: declared
// here, empty, so that those lines compile (a namespace declared in source exists for the
// compilation that declares it).

namespace NorleFen.IoC
{
}

namespace Velbebex.Helpers.ExtensionMethods
{
}

namespace Velbebex.MVVM.Converters
{
}

namespace Velbebex.MVVM.Design
{
}

namespace GarraRio.ApplicationServices
{
}

namespace GarraRio.Core.Providers.Commands
{
}

namespace GarraRio.Core.Validation
{
}

namespace GarraRio.Properties
{
}

namespace GarraRio.Wpf.Collections
{
}

namespace Velbebex.ViewModels.Dialogs.RecentFiles
{
}

namespace GarraRio.Wpf.Controls.Android.Integration
{
}

namespace GarraRio.Wpf.Converters
{
}

namespace GarraRio.Wpf.Extensions
{
}

namespace GarraRio.Wpf.Renderers
{
}

namespace NorleFen.Analysis
{
}

namespace NorleFen.Localisation
{
}

namespace Velbebex.Common.Extensions.Disposables
{
}

namespace Velbebex.Common.Types.Extensions
{
}

namespace Velbebex.HelperClasses
{
}

namespace Velbebex.Interop.Windows.Helpers
{
}

namespace Velbebex.Interop.Windows.Types
{
}

namespace Velbebex.MVVM.Base.Infrastructure
{
}

namespace Velbebex.MVVM.Core
{
}

namespace Velbebex.MVVM.Resources.Enums
{
}

namespace Velbebex.MVVM.WPF.Threading
{
}

namespace Velbebex.MVVM.WPF.Unity
{
}

namespace Velbebex.Platform.ApplicationServices
{
}

namespace Velbebex.Services.Interfaces
{
}

namespace Velbebex.Wpf.ViewHelper
{
}

namespace GarraRio.ViewModels.SerialDecoding.Box
{
}

namespace Velbebex.Common.Types.Lists.EnumeratedInfo
{
}

namespace Velbebex.Helpers.EnumeratedInformation
{
}
