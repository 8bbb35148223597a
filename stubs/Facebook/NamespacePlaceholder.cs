// Stand-in for the Facebook SDK for Unity (namespace Facebook.MiniJSON): src names only the namespace, in
// using lines; this internal placeholder type makes the namespace exist for them.
namespace Facebook.MiniJSON
{
    internal static class NamespacePlaceholder
    {
    }
}
