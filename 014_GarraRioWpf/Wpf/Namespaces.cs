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
