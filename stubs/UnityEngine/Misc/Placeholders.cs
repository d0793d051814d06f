// Stand-in for the UnityEngine.Rendering and UnityEngine.TextCore.LowLevel namespaces: src imports them without using any type, and C# needs a type for a namespace to exist.
namespace UnityEngine.Rendering
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace UnityEngine.TextCore.LowLevel
{
    internal static class NamespacePlaceholder
    {
    }
}
