// Stand-in for the Tokyo framework's AttributeControl namespace (outside library): the game imports it and uses nothing in it.
namespace Tokyo.AttributeControl
{
    // An empty namespace is not visible from another assembly; one internal type makes the game's using compile.
    internal static class NamespacePlaceholder
    {
    }
}
