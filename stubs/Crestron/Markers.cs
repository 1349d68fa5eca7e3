// Stand-in for namespaces of Crestron's SIMPL# SDK that the parts name only in using lines: one
// internal marker type each, so that those lines compile.
namespace Crestron.SimplSharp.Describe
{
    internal static class NamespaceMarker { }
}

namespace Crestron.SimplSharp.Net
{
    internal static class NamespaceMarker { }
}

// Named in the using lines of the SIMPL+ module.
namespace Crestron.Logos.SplusLibrary
{
    internal static class NamespaceMarker { }
}

namespace Crestron.SimplSharpPro
{
    internal static class NamespaceMarker { }
}

namespace Crestron.SimplSharpPro.CrestronThread
{
    internal static class NamespaceMarker { }
}

namespace Amib.Threading
{
    internal static class NamespaceMarker { }
}

namespace Crestron.SimplSharpPro.UI
{
    internal static class NamespaceMarker { }
}

namespace Crestron.SimplSharpPro.DeviceSupport
{
    internal static class NamespaceMarker { }
}

namespace Crestron.SimplSharpPro.Diagnostics
{
    internal static class NamespaceMarker { }
}

namespace Crestron.SimplSharp.Reflection
{
    internal static class NamespaceMarker { }
}

namespace Crestron.SimplSharpPro.Keypads
{
    internal static class NamespaceMarker { }
}

namespace Crestron.SimplSharpProInternal
{
    internal static class NamespaceMarker { }
}

namespace Crestron.SimplSharpPro.GeneralIO
{
    internal static class NamespaceMarker { }
}
