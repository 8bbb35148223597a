// Stand-in for JsonFx (namespace JsonFx.Json): src names only the namespace, in
// using lines; this internal placeholder type makes the namespace exist for them.
namespace JsonFx.Json
{
    internal static class NamespacePlaceholder
    {
    }
}
