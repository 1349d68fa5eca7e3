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
