// Namespaces that files only import. C# has no empty namespace declaration that lets a using
// compile, so each holds one unused placeholder class.
namespace CALLENEX.Tools
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace CALLENEX.Extensions
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace CALLENEX.Configs
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace ScriptableObjects
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace ScriptableObjects.ConstructionData
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace ScriptableObjects.ResourceZone
{
    internal static class NamespacePlaceholder
    {
    }
}
