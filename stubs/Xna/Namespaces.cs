// Stand-in for the XNA Framework 3.1 (see README.md): namespaces that the game names in using
// lines but takes nothing from. Each holds one empty internal class so that it exists.

namespace Microsoft.Xna.Framework.Storage
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.Xna.Framework.Net
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.Xna.Framework.GamerServices
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.Xna.Framework.Media
{
    internal static class NamespaceMarker
    {
    }
}
