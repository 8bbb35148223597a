// Stand-in for an outside library (namespace Ideaworks.Extensions): src names only the namespace, in
// using lines; this internal placeholder type makes the namespace exist for them.
namespace Ideaworks.Extensions
{
    internal static class NamespacePlaceholder
    {
    }
}
